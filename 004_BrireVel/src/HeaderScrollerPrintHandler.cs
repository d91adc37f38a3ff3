/*
 * Handler for print-page events raised by a header scroller.
 */
namespace BrireVel
{
    public delegate void HeaderScrollerPrintHandler(object sender, PrintPageEventArgsEx e);
}
