/*
 * Renders a control into a bitmap by sending it WM_PRINT, then copies all or part of that bitmap
 * onto a caller's Graphics, such as a print page. PrintCtrl does the native print and reports the
 * result as combined CPRF flags. PrintControl owns the bitmap and device context, and uses those
 * flags to choose between the printed image, a plain text fallback, or drawing nothing.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;

namespace OSApi {
public class OSPrint {
	internal OSPrint() {}

	/// <summary>
	/// Control.Visible reads false while any parent is hidden. A control inside a hidden container
	/// is therefore moved for a time to the nearest visible ancestor, at that ancestor's
	/// bottom-right corner. Afterward it goes back to its old parent and location. If reparenting
	/// throws, the next ancestor up is tried.
	/// </summary>
	private static WinAPI.CPRF PrintCtrl(Control c, IntPtr hdc, WinAPI.CPF nPrintFlags) {
		Control	ctrlParent = null;
		Point		ptPos = c.Location;
		WinAPI.CPRF	retVal = WinAPI.CPRF.Success;

		if (c.Parent != null && !c.Parent.Visible) {
			ctrlParent = c.Parent;

			c.Parent = null;

			for (Control fctrl = ctrlParent.Parent; fctrl != null; fctrl = fctrl.Parent) {
				if (fctrl.Visible) {
					try {
						c.Location = new Point(fctrl.Right, fctrl.Bottom);
						c.Parent = fctrl;
					}
					catch (Exception e) {
						Trace.WriteLine(e.Message);
						continue;
					}
					break;
				}
			}
		}

		try {
			if (c.Visible) 
				WinAPI.SendMessage(c.Handle, (int) WinAPI.Msg.WM_PRINT, hdc, (IntPtr)(int) (nPrintFlags));
			else
				retVal |= WinAPI.CPRF.ControlNotVisible;
		}
		catch (Exception e) {
			Trace.WriteLine(e.Message);
			retVal |= WinAPI.CPRF.Error;
		}

		if (ctrlParent != null) {
			c.Parent = ctrlParent;
			c.Location = ptPos;
		}

		return retVal;
	}

	public static void PrintControl(Graphics g, Control c, Point ptCtrlPrint, Point ptCtrlPos, Size sizePrint) {
		using (Graphics gCtrl = c.CreateGraphics()) {
			using (Bitmap bmCtrl = new Bitmap(c.Width, c.Height, gCtrl)) {
				WinAPI.CPRF retVal = WinAPI.CPRF.Success;

				using (Graphics memGr = Graphics.FromImage(bmCtrl)) {
					IntPtr hdc = memGr.GetHdc();
					
					retVal = PrintCtrl(c, hdc, 
						WinAPI.CPF.PRF_NONCLIENT | WinAPI.CPF.PRF_CLIENT |
						WinAPI.CPF.PRF_ERASEBKGND | WinAPI.CPF.PRF_CHILDREN);
					
					// The device context must be released before memGr is drawn on again by the
					// fallback below.
					memGr.ReleaseHdc(hdc);

					if ((retVal & WinAPI.CPRF.Error) != 0) {
						Brush brsBk;

						using (brsBk = new SolidBrush(c.BackColor))
							memGr.FillRectangle(brsBk, 0, 0, c.Width, c.Height);

						using (Brush brsFore = new SolidBrush(c.ForeColor)) 
							memGr.DrawString(c.Text, c.Font, brsFore, 0, 0,
								StringFormat.GenericDefault);						
					}
				}

				if ((retVal & WinAPI.CPRF.ControlNotVisible) == 0) {					
					// Copies sizePrint pixels starting at ptCtrlPos in the bitmap; for example,
					// ptCtrlPos (10,20) with size 100x50 copies x 10–110 and y 20–70 to
					// ptCtrlPrint.
					g.DrawImage(bmCtrl, new Rectangle(ptCtrlPrint, sizePrint), 
						ptCtrlPos.X, ptCtrlPos.Y, 
						sizePrint.Width, sizePrint.Height,
						GraphicsUnit.Pixel);
				}
			}
		}
	}

	public static void PrintControl(Graphics g, Control c, Point ptCtrlPrint) {
		OSPrint.PrintControl(g, c, ptCtrlPrint, new Point(0, 0), c.Size);
	}
}
}
