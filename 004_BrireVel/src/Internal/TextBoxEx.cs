/*
 * The text box of the in-cell text editor. It is multi-line, so it fills the cell's height and
 * takes the new lines the editor inserts; the grid itself handles Enter while a cell is edited.
 */
using System.Windows.Forms;

namespace BrireVel.Internal
{
	public class TextBoxEx : TextBox
	{
		public TextBoxEx()
		{
			Multiline = true;
		}
	}
}
