/*
 * Base form of the help balloons: a borderless, topmost popup that stays out of the task bar and
 * does not take the focus when shown, so the spreadsheet keeps receiving the user's clicks.
 */
using System.Windows.Forms;

namespace Teldazo.UI.Baloon
{
	public class BalloonWindow : Form
	{
		public BalloonWindow()
		{
			this.FormBorderStyle = FormBorderStyle.None;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.TopMost = true;
		}

		protected override bool ShowWithoutActivation
		{
			get { return true; }
		}
	}
}
