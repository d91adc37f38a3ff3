/*
 * Wraps native window calls for Windows Forms controls: changing window styles, walking sibling
 * windows in z-order, scrolling, managing scroll bars, and decoding scroll, menu and size-limit
 * messages. A style change reads the style word, edits its bits and writes it back. ApplyStyles
 * then makes the change take effect through a frame-changed repositioning. The nested decoders
 * take a Message by reference, as received in a window procedure.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

namespace OSApi {

public class OSWnd {
	internal OSWnd() {	}

	public class Types {
		internal Types() {}

		/// <summary>
		/// Gives the 1 or 0 integer that the native calls take for their redraw arguments.
		/// </summary>
		public static int OSBoolean(bool b) {
			return b ? 1 : 0;
		}
	}

	public class Msg {
		internal Msg() {}

		public static int WM_HSCROLL { get { return (int) WinAPI.Msg.WM_HSCROLL; } }
		public static int WM_VSCROLL { get { return (int) WinAPI.Msg.WM_VSCROLL; } }

		public static int WM_NCLBUTTONDBLCLK { get { return (int) WinAPI.Msg.WM_NCLBUTTONDBLCLK; } }
		public static int WM_NCLBUTTONDOWN { get { return (int) WinAPI.Msg.WM_NCLBUTTONDOWN; } }
		public static int WM_NCHITTEST { get { return (int) WinAPI.Msg.WM_NCHITTEST; } }

		public static int WM_PAINT { get { return (int) WinAPI.Msg.WM_PAINT; } }
		public static int WM_ERASEBKGND { get { return (int) WinAPI.Msg.WM_ERASEBKGND; } }
		public static int WM_SIZE { get { return (int) WinAPI.Msg.WM_SIZE; } }
		public static int WM_GETMINMAXINFO { get { return (int) WinAPI.Msg.WM_GETMINMAXINFO; } }

		public static int WM_MENUCHAR { get { return (int) WinAPI.Msg.WM_MENUCHAR; } }
		public static int WM_ENTERIDLE { get { return (int) WinAPI.Msg.WM_ENTERIDLE; } }

		public static int WM_KEYUP { get { return (int) WinAPI.Msg.WM_KEYUP; } }
		public static int WM_SYSKEYUP { get { return (int) WinAPI.Msg.WM_SYSKEYUP; } }
	}

	public class VScrMsg {
		internal VScrMsg() {}

		public static int LINEUP { get { return (int) 0; } }
		public static int LINEDOWN { get { return (int) 1; } }
		public static int PAGEUP { get { return (int) 2; } }
		public static int PAGEDOWN { get { return (int) 3; } }
		public static int THUMBPOSITION { get { return (int) 4; } }
		public static int THUMBTRACK { get { return (int) 5; } }
		public static int TOP { get { return (int) 6; } }
		public static int BOTTOM { get { return (int) 7; } }
		public static int ENDSCROLL { get { return (int) 8; } }


		/// <summary>
		/// The request code sits in the low word of WParam; comparing it with the constants above
		/// gives the user's action.
		/// </summary>
		public static int ScrollRequest(ref Message msg) {
			return ((int) msg.WParam) & 0xFFFF;
		}

		/// <summary>
		/// The position carried in WParam has only 16 bits. During thumb dragging, the full track
		/// position is therefore read from the vertical bar with GetScrollInfo. Every other request
		/// returns 0.
		/// </summary>
		public static int ScrollPos(ref Message msg) {
			if (ScrollRequest(ref msg) == THUMBTRACK
				|| ScrollRequest(ref msg) == THUMBPOSITION) {
				WinAPI.SCROLLINFO si = new WinAPI.SCROLLINFO();
				si.cbSize = 28;
				si.fMask = WinAPI.SIF.TRACKPOS;
				WinAPI.GetScrollInfo(msg.HWnd, WinAPI.SCROLLBAR.VERT, ref si);
				return si.nTrackPos;
			}
			return 0;
		}
	}

	public class Menu {
		public enum MNC {
			IGNORE = 0,
			CLOSE = 1,
			EXECUTE = 2,
			SELECT = 3,
		}

		public static void DestroyMenu(ContextMenu menu) {
			// The handle is read before Dispose, so the native menu can still be destroyed after
			// the wrapper is gone.
			IntPtr hMenu = menu.Handle;
			menu.Dispose();
			WinAPI.DestroyMenu(hMenu);
		}

		public static void CancelMenu(Control c) {
			// WM_CANCELMODE makes the window end modes such as an open menu or mouse capture.
			WinAPI.SendMessage(c.Handle, (int) WinAPI.Msg.WM_CANCELMODE, IntPtr.Zero, IntPtr.Zero);
		}
	}

	public class MENUCHAR {
		internal MENUCHAR() {}

		public static char GetChar(ref Message m) { return (char) ((int) m.WParam & 0xFFFF); }
	}

	public class ENTERIDLE {
		internal ENTERIDLE() {}

		/// <summary>
		/// True only when WParam equals exactly 2.
		/// </summary>
		public static bool IsFromMenu(ref Message m) { return (((int) m.WParam == 2)); }
	}

	public class HScrMsg {
		internal HScrMsg() {}

		public static int LINELEFT { get { return (int) 0; } }
		public static int LINERIGHT { get { return (int) 1; } }
		public static int PAGELEFT { get { return (int) 2; } }
		public static int PAGERIGHT { get { return (int) 3; } }
		public static int THUMBPOSITION { get { return (int) 4; } }
		public static int THUMBTRACK { get { return (int) 5; } }
		public static int LEFT { get { return (int) 6; } }
		public static int RIGHT { get { return (int) 7; } }
		public static int ENDSCROLL { get { return (int) 8; } }


		public static int ScrollRequest(ref Message msg) {
			return ((int) msg.WParam) & 0xFFFF;
		}

		/// <summary>
		/// Same as the vertical version, but reads the horizontal bar's track position.
		/// </summary>
		public static int ScrollPos(ref Message msg) {
			if(ScrollRequest(ref msg) == THUMBTRACK || ScrollRequest(ref msg) == THUMBPOSITION) {
				WinAPI.SCROLLINFO si = new WinAPI.SCROLLINFO();
				si.cbSize = 28;
				si.fMask = WinAPI.SIF.TRACKPOS;
				WinAPI.GetScrollInfo(msg.HWnd, WinAPI.SCROLLBAR.HORZ, ref si);
				return si.nTrackPos;
			}
			return 0;
		}
	}

	public class WMsgMinMaxInfo {
		internal WMsgMinMaxInfo() {}

		/// <summary>
		/// Overwrites the last two points of the MINMAXINFO that LParam points to, its minimum and
		/// maximum tracking sizes. The other three points keep their values because the whole block
		/// is copied out, edited and copied back.
		/// </summary>
		public static void SetMinMaxInfo(ref Message m, Point ptMin, Point ptMax) {
			int[] aPoints = new int[10];

			// copiamos los 40 bytes del lparam a nuestro array
			Marshal.Copy(m.LParam, aPoints, 0, aPoints.Length);
			
			// cambiamos segun sea necesario y copiamos de vuelta
			aPoints[6] = ptMin.X;
			aPoints[7] = ptMin.Y;
			aPoints[8] = ptMax.X;
			aPoints[9] = ptMax.Y;
			
			Marshal.Copy(aPoints, 0, m.LParam, aPoints.Length);
		}
	}

	/// <summary>
	/// Turns a wanted client size into the full window size for the control's current styles. The
	/// rectangle starts at 0,0, so its origin goes negative by the border and caption while its
	/// size grows by the whole frame.
	/// </summary>
	public static Size AdjustCtrlSize(Control c, Size size, bool bMenu) {
		Rectangle rc = new Rectangle(0, 0, size.Width, size.Height);
		AdjustCtrlRect(c, ref rc, bMenu);
		// The native call fills the fields as left, top, right and bottom.
		return new Size(rc.Width - rc.X, rc.Height - rc.Y);
	}

	public static bool AdjustCtrlRect(Control c, ref Rectangle rcClient, bool bMenu) {
		return WinAPI.AdjustWindowRectEx(ref rcClient, 
			GetWindowStyle(c), bMenu ? 1 : 0, GetWindowExStyle(c)) != 0;
	}

	private static void ApplyStyles(Control c) {
		// Repositions with size, place, z-order and activation all held fixed. Only the frame
		// changes, which makes Windows recompute the non-client area for styles set through
		// SetWindowLong.
		WinAPI.SetWindowPos(c.Handle, 
			0, 0, 0, 0, 0,
			WinAPI.SWP.NOSIZE | WinAPI.SWP.NOMOVE | WinAPI.SWP.NOOWNERZORDER | 
			WinAPI.SWP.FRAMECHANGED | WinAPI.SWP.NOZORDER | WinAPI.SWP.NOACTIVATE
			);
	}

	private static WinAPI.WS GetWindowStyle(Control c) {
		return (WinAPI.WS) WinAPI.GetWindowLong(c.Handle, WinAPI.WINDOWLONG.STYLE);
	}

	private static WinAPI.WS_EX GetWindowExStyle(Control c) {
		return (WinAPI.WS_EX) WinAPI.GetWindowLong(c.Handle, WinAPI.WINDOWLONG.EXSTYLE);
	}

	private static WinAPI.WS SetWindowStyle(Control c, WinAPI.WS ws) {
		return (WinAPI.WS) WinAPI.SetWindowLong(c.Handle, WinAPI.WINDOWLONG.STYLE, (int) ws);
	}

	private static WinAPI.WS_EX SetWindowExStyle(Control c, WinAPI.WS_EX ws) {
		return (WinAPI.WS_EX) WinAPI.SetWindowLong(c.Handle, WinAPI.WINDOWLONG.EXSTYLE, (int) ws);
	}

	/// <summary>
	/// Movable mode swaps the thin border for a sizable caption and adds the tool-window and
	/// static-edge extended styles. The other mode reverses each change. Both style words are
	/// written before ApplyStyles refreshes the frame.
	/// </summary>
	public static void SetMovableWindow(Control c, bool bMovable) {
		WinAPI.WS ws = GetWindowStyle(c);
		WinAPI.WS_EX ws_ex = GetWindowExStyle(c);

		const WinAPI.WS CAPTION_SIZEABLE = (WinAPI.WS.CAPTION | WinAPI.WS.SIZEBOX);
		const WinAPI.WS_EX TOOLPALETTE = (WinAPI.WS_EX.TOOLWINDOW | WinAPI.WS_EX.STATICEDGE);

		if (bMovable) {
			ws &= ~WinAPI.WS.BORDER;
			ws |= CAPTION_SIZEABLE;
			ws_ex |= TOOLPALETTE;
		}
		else {
			ws &= ~CAPTION_SIZEABLE;
			ws |= WinAPI.WS.BORDER;
			ws_ex &= ~TOOLPALETTE;
		}

		SetWindowStyle(c, ws);
		SetWindowExStyle(c, ws_ex);

		ApplyStyles(c);
	}

	/// <summary>
	/// Returns null when the parent has no child window, and also when the top child has no Windows
	/// Forms control.
	/// </summary>
	public static Control GetTopWindow(Control ctrlParent) {
		IntPtr h = WinAPI.GetTopWindow(ctrlParent.Handle);

		if (h == IntPtr.Zero)
			return null;

		return Control.FromHandle(h);
	}

	/// <summary>
	/// The next window down in z-order; it returns null on the same terms as GetTopWindow.
	/// </summary>
	public static Control GetNextWindow(Control ctrlSibling) {
		IntPtr h = WinAPI.GetWindow(ctrlSibling.Handle, WinAPI.GW.HWNDNEXT);

		if (h == IntPtr.Zero)
			return null;

		return Control.FromHandle(h);
	}

	public static Control GetPrevWindow(Control ctrlSibling) {
		IntPtr h = WinAPI.GetWindow(ctrlSibling.Handle, WinAPI.GW.HWNDPREV);

		if (h == IntPtr.Zero)
			return null;

		return Control.FromHandle(h);
	}

	/// <summary>
	/// Clears the background brush for the first MdiClient only. SetClassLong changes the window
	/// class, so every window of that class loses its erase brush.
	/// </summary>
	public static void FirstInitMdiFrameWnd(Control ctrlMdi) {
		foreach (Control ctrl in ctrlMdi.Controls) {
			if (ctrl is MdiClient) {
				WinAPI.SetClassLong(ctrl.Handle, WinAPI.CLASSLONG.HBRBACKGROUND, 0);
				return;
			}
		}
	}

	/// <summary>
	/// Clips the search rectangle to the parent's visible client area in screen coordinates. It
	/// then walks the children from the top of the z-order and returns the first visible one, other
	/// than ctrlExclude, whose bounds overlap it. If none overlaps, it returns null.
	/// </summary>
	public static Control ChildControlFromRect(Control ctrlParent, Rectangle rcAbs, Control ctrlExclude) {
		// cerciorarnos que la ventana sea visible
		rcAbs.Intersect(ctrlParent.RectangleToScreen(ctrlParent.ClientRectangle));

		for (Control ctrl = GetTopWindow(ctrlParent); ctrl != null;) {
			// no incluimos el control que el usuario dice
			if (ctrl != ctrlExclude) {
				// Bounds are in the parent's client coordinates, so they are converted to match
				// rcAbs.
				Rectangle rc = ctrlParent.RectangleToScreen(ctrl.Bounds);
				if (ctrl.Visible && rc.IntersectsWith(rcAbs))
					return ctrl;
			}

			ctrl = GetNextWindow(ctrl);
		}
		return null;
	}

	/// <summary>
	/// Moves the pixels in rcScroll by dx and dy, together with any child windows. The area this
	/// uncovers is invalidated so it gets repainted.
	/// </summary>
	public static int ScrollWindow(Control ctrl, int dx, int dy, Rectangle rcScroll) {
		// The native call reads the fields as left, top, right and bottom.
		rcScroll = new Rectangle(rcScroll.X, rcScroll.Y, rcScroll.Right, rcScroll.Bottom);
		return WinAPI.ScrollWindowEx(ctrl.Handle, dx, dy, 0, 
			ref rcScroll, 0, 
			0, WinAPI.SW.SCROLLCHILDREN | WinAPI.SW.INVALIDATE);		
	}

	public class Bars {
		internal Bars() {}

		public enum SBTYPE {
			VERT = 1,
			HORZ = 2,
			BOTH = (VERT | HORZ),
			SB_VERT = VERT,
			SB_HORZ = HORZ,
		}

		/// <summary>
		/// Tests one bar's style bit; BOTH returns false.
		/// </summary>
		public static bool GetVisible(Control c, SBTYPE nSB) {
			if (c.Handle == IntPtr.Zero)
				return false;

			if (nSB == SBTYPE.VERT)
				return (GetWindowStyle(c) & WinAPI.WS.VSCROLL) != 0;
			else if (nSB == SBTYPE.HORZ)
				return (GetWindowStyle(c) & WinAPI.WS.HSCROLL) != 0;

			return false;
		}

		/// <summary>
		/// BOTH changes both bars. The style is written, and the frame refreshed, only when a bit
		/// actually changed.
		/// </summary>
		public static void SetVisible(Control c, SBTYPE nSB, bool bVisible) {
			if (c.Handle == IntPtr.Zero)
				return;

			WinAPI.WS ws = GetWindowStyle(c);

			if ((nSB & SBTYPE.VERT) != 0 && GetVisible(c, SBTYPE.VERT) != bVisible) {
				if (bVisible)
					ws |= WinAPI.WS.VSCROLL;
				else
					ws &= (WinAPI.WS) (~WinAPI.WS.VSCROLL);
			}

			if ((nSB & SBTYPE.HORZ) != 0 && GetVisible(c, SBTYPE.HORZ) != bVisible) {
				if (bVisible)
					ws |= WinAPI.WS.HSCROLL;
				else
					ws &= (WinAPI.WS) (~WinAPI.WS.HSCROLL);
			}

			if (GetWindowStyle(c) != ws) {
				SetWindowStyle(c, ws);
				ApplyStyles(c);
			}
		}

		/// <summary>
		/// Returns 0 when there is no handle or nSB is BOTH.
		/// </summary>
		public static int GetMaxValue(Control c, SBTYPE nSB) {
			int iMin = 0, iMax = 0;

			if (c.Handle != IntPtr.Zero)
			switch (nSB) {
				case SBTYPE.VERT:
					WinAPI.GetScrollRange(c.Handle, WinAPI.SCROLLBAR.VERT, out iMin, out iMax);
					break;
				case SBTYPE.HORZ:
					WinAPI.GetScrollRange(c.Handle, WinAPI.SCROLLBAR.HORZ, out iMin, out iMax);
					break;
			}

			return iMax;
		}


		/// <summary>
		/// The range minimum is always 0; BOTH changes nothing.
		/// </summary>
		public static void SetMaxValue(Control c, SBTYPE nSB, int nValue, bool bRedraw) {
			if (c.Handle == IntPtr.Zero)
				return;

			switch (nSB) {
				case SBTYPE.VERT:
					WinAPI.SetScrollRange(c.Handle, WinAPI.SCROLLBAR.VERT, 0, nValue, OSWnd.Types.OSBoolean(bRedraw));
					break;
				case SBTYPE.HORZ:
					WinAPI.SetScrollRange(c.Handle, WinAPI.SCROLLBAR.HORZ, 0, nValue, OSWnd.Types.OSBoolean(bRedraw));
					break;
			}
		}

		/// <summary>
		/// BOTH returns 0, and SetPos ignores it.
		/// </summary>
		public static int GetPos(Control c, SBTYPE nSB) {
			switch (nSB) {
				case SBTYPE.VERT:
					return WinAPI.GetScrollPos(c.Handle, WinAPI.SCROLLBAR.VERT);
				case SBTYPE.HORZ:
					return WinAPI.GetScrollPos(c.Handle, WinAPI.SCROLLBAR.HORZ);
			}

			return 0;
		}

		public static void SetPos(Control c, SBTYPE nSB, int nPos, bool bRedraw) {
			switch (nSB) {
				case SBTYPE.VERT:
					WinAPI.SetScrollPos(c.Handle, WinAPI.SCROLLBAR.VERT, nPos, 
						OSWnd.Types.OSBoolean(bRedraw));

					break;
				case SBTYPE.HORZ:
					WinAPI.SetScrollPos(c.Handle, WinAPI.SCROLLBAR.HORZ, nPos, 
						OSWnd.Types.OSBoolean(bRedraw));
					break;
			}
		}

		/// <summary>
		/// Allocates a 500-byte buffer and writes 500 into its first int as the size field.
		/// SystemParametersInfoW then fills the buffer, and the third and fourth ints are returned
		/// as width and height.
		/// </summary>
		public static Size Size {
			get {
				// segun la documentacion en msdn seria mejor usar 
				// SM_CXVSCROLL y SM_CYHSCROLL pero eso me da tamaños incorrectos

				int[] aLog = new int[] { 500, 0, 0, 0 , 0, 0};
		
				IntPtr hLogData = Marshal.AllocCoTaskMem(aLog[0]);
				
				// pisamos el cbsize[0], con el valor que dice el ejemplo
				// seguido por 5 sizeofs para los iceCaption, cySmCaption, etc
				Marshal.Copy(aLog, 0, hLogData, 1);
				
				WinAPI.SystemParametersInfoW(WinAPI.SPI.GETNONCLIENTMETRICS,
					0, hLogData, WinAPI.SPIF.NONE);
				
				Marshal.Copy(hLogData, aLog, 0, aLog.Length);
				Marshal.FreeCoTaskMem(hLogData);
				
				return new Size(aLog[2], aLog[3]);
			}
		}

		/// <summary>
		/// Setting adds the left-scroll-bar extended style; clearing removes it and adds LEFT,
		/// before ApplyStyles refreshes the frame.
		/// </summary>
		public static void SetLeftScrollBar(Control c, bool bSet) {
			WinAPI.WS_EX ws = GetWindowExStyle(c);

			if (bSet) {
				ws &= (WinAPI.WS_EX) ~0;
				ws |= WinAPI.WS_EX.LEFTSCROLLBAR;
			}
			else {
				ws &= (WinAPI.WS_EX) ~WinAPI.WS_EX.LEFTSCROLLBAR;
				ws |= WinAPI.WS_EX.LEFT;
			}

			SetWindowExStyle(c, ws);
			ApplyStyles(c);
		}

	}
}
}
