/*
 * Border styles a grid element can be drawn with: normal, raised or inset.
 */
namespace BrireVel
{
    public enum CommonBorderStyle
    {
        Normal = 1,
        Raised = 2,
        Inset = 3
    }
}
