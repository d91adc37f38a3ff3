/*
 * Text box for page ranges such as "1-3, 5": it accepts only digits, commas, hyphens, spaces and
 * editing keys.
 */
using System.Windows.Forms;

namespace BrireVel.Printing
{
	public class PagesPrintEdit : TextBox
	{
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) &&
				e.KeyChar != ',' && e.KeyChar != '-' && e.KeyChar != ' ')
				e.Handled = true;
			base.OnKeyPress(e);
		}
	}
}
