/*
 * Paint arguments shared by screen and print painting. On screen InPrinting is false and cells
 * paint their backgrounds; while printing, the page arguments decide through the page settings
 * whether cell backgrounds are painted or left white.
 */
using System.Windows.Forms;

namespace BrireVel
{
	public class PaintEventArgsEx : PaintEventArgs
	{
		private bool m_bInPrinting;
		private PrintPageEventArgsEx m_PrintArgs;

		public PaintEventArgsEx(PaintEventArgs e)
			: this(e, false, null)
		{
		}

		public PaintEventArgsEx(PaintEventArgs e, bool bInPrinting, PrintPageEventArgsEx printArgs)
			: base(e.Graphics, e.ClipRectangle)
		{
			m_bInPrinting = bInPrinting;
			m_PrintArgs = printArgs;
		}

		public bool InPrinting
		{
			get { return m_bInPrinting; }
		}

		public bool PaintCellsBackground
		{
			get
			{
				if (m_PrintArgs == null)
					return true;
				return m_PrintArgs.PageSettingsEx.PrintCellsBackground;
			}
		}
	}
}
