/*
 * Gives a scoped switch for Global.ResourceLocator.StopMenu. The constructor saves the current
 * value and sets the new one, and Dispose writes the saved value back, so a using block restores
 * the setting even when it exits through an exception.
 */
using System;
using System.Windows.Forms;
using RS;

namespace RiskSolver
{
	/// <summary> Helper classes for Risk Solver Pro operations.</summary>
	/// <remarks> </remarks>
	internal class RSPStopMenu : IDisposable
	{
		/// <summary> The old value for the stopmenu property. Used when we temorary enable/disable the coninuation menu.</summary>
		private bool _bOld;

		/// <summary> Initializes a new instance of the <see cref="RSPStopMenu" /> class. </summary>
		/// <remarks> </remarks>
		/// <param name="bNewVal"> true to new value. </param>
		internal RSPStopMenu(bool bNewVal)
		{
			// This read comes before the write so Dispose can restore it. Nested instances must be
			// disposed innermost first for the original value to come back.
			_bOld = Global.ResourceLocator.StopMenu;
			Global.ResourceLocator.StopMenu = bNewVal;
		}

		/// <summary> Disposes the object and sets back the old value for the property. </summary>
		/// <remarks> Implemented through the IDispose interface. </remarks>
		public void Dispose()
		{
			Global.ResourceLocator.StopMenu = _bOld;
		}
	}
}
