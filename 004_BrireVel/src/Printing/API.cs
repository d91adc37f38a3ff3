/*
 * Printing helpers that hand on to the native layer in OSApi.
 */
using System.Drawing;
using System.Windows.Forms;
using OSApi;

namespace BrireVel.Printing
{
	public class API
	{
		internal API() {}

		/// <summary>
		/// Prints the whole control with its top-left at ptPrint.
		/// </summary>
		public static void PrintControl(Graphics g, Control c, Point ptPrint)
		{
			OSPrint.PrintControl(g, c, ptPrint);
		}
	}
}
