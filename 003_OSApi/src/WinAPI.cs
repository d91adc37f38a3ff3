/*
 * Declarations of the user32 messages, flags, structures and functions that the OSApi wrappers
 * call. Window handles are IntPtr; rectangles are passed as System.Drawing.Rectangle and pointer
 * arguments the callers leave empty as int.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace OSApi {

/// <summary>
/// Holds the Win32 message numbers, flag sets and user32 entry points; the flag enums are the typed
/// parameters of the functions, so callers OR them together instead of passing raw numbers. Some
/// calls come in fixed orders: BeginPaint and EndPaint share one PAINTSTRUCT, and a deferred move
/// runs BeginDeferWindowPos, then DeferWindowPos per window, then EndDeferWindowPos.
/// </summary>
public static class WinAPI {
	public enum Msg {
		WM_SIZE = 0x0005,
		WM_PAINT = 0x000F,
		WM_ERASEBKGND = 0x0014,
		WM_CANCELMODE = 0x001F,
		WM_GETMINMAXINFO = 0x0024,
		WM_NCHITTEST = 0x0084,
		WM_NCLBUTTONDOWN = 0x00A1,
		WM_NCLBUTTONDBLCLK = 0x00A3,
		WM_KEYUP = 0x0101,
		WM_SYSKEYUP = 0x0105,
		WM_HSCROLL = 0x0114,
		WM_VSCROLL = 0x0115,
		WM_MENUCHAR = 0x0120,
		WM_ENTERIDLE = 0x0121,
		WM_PRINT = 0x0317,
	}

	/// <summary>
	/// ALL joins four of the bits and leaves out DISABLENOSCROLL, so that bit must be added on its
	/// own when it is wanted.
	/// </summary>
	[Flags]
	public enum SIF {
		RANGE = 0x0001,
		PAGE = 0x0002,
		POS = 0x0004,
		DISABLENOSCROLL = 0x0008,
		TRACKPOS = 0x0010,
		ALL = RANGE | PAGE | POS | TRACKPOS,
	}

	public enum SCROLLBAR {
		HORZ = 0,
		VERT = 1,
		CTL = 2,
		BOTH = 3,
	}

	/// <summary>
	/// Each bit tells SetWindowPos to ignore an argument; for example, NOSIZE | NOZORDER moves the
	/// window and ignores cx, cy and hWndInsertAfter.
	/// </summary>
	[Flags]
	public enum SWP : uint {
		NOSIZE = 0x0001,
		NOMOVE = 0x0002,
		NOZORDER = 0x0004,
		NOREDRAW = 0x0008,
		NOACTIVATE = 0x0010,
		FRAMECHANGED = 0x0020,
		SHOWWINDOW = 0x0040,
		HIDEWINDOW = 0x0080,
		NOCOPYBITS = 0x0100,
		NOOWNERZORDER = 0x0200,
		NOSENDCHANGING = 0x0400,
	}

	/// <summary>
	/// CAPTION is BORDER (0x00800000) plus 0x00400000, so a test for CAPTION must compare the
	/// masked style with all of CAPTION, not only check that the result is nonzero.
	/// </summary>
	[Flags]
	public enum WS : int {
		BORDER = 0x00800000,
		CAPTION = 0x00C00000,
		SIZEBOX = 0x00040000,
		VSCROLL = 0x00200000,
		HSCROLL = 0x00100000,
	}

	[Flags]
	public enum WS_EX : int {
		LEFT = 0x00000000,
		TOOLWINDOW = 0x00000080,
		LEFTSCROLLBAR = 0x00004000,
		STATICEDGE = 0x00020000,
	}

	/// <summary>
	/// These are negative offsets, passed as nIndex to GetWindowLong and SetWindowLong.
	/// </summary>
	public enum WINDOWLONG {
		STYLE = -16,
		EXSTYLE = -20,
	}

	public enum CLASSLONG {
		HBRBACKGROUND = -10,
	}

	public enum GW {
		HWNDNEXT = 2,
		HWNDPREV = 3,
	}

	[Flags]
	public enum SW {
		SCROLLCHILDREN = 0x0001,
		INVALIDATE = 0x0002,
		ERASE = 0x0004,
	}

	public enum SPI {
		GETNONCLIENTMETRICS = 0x0029,
	}

	public enum SPIF {
		NONE = 0,
	}

	/// <summary>
	/// These bits form the lParam of WM_PRINT and choose which parts of the window are drawn into
	/// the given device context.
	/// </summary>
	[Flags]
	public enum CPF {
		PRF_CHECKVISIBLE = 0x0001,
		PRF_NONCLIENT = 0x0002,
		PRF_CLIENT = 0x0004,
		PRF_ERASEBKGND = 0x0008,
		PRF_CHILDREN = 0x0010,
		PRF_OWNED = 0x0020,
	}

	[Flags]
	public enum CPRF {
		Success = 0,
		Error = 1,
		ControlNotVisible = 2,
	}

	/// <summary>
	/// cbSize must hold the structure's byte size, seven 4-byte fields or 28, and fMask picks which
	/// fields are read or filled.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct SCROLLINFO {
		public int cbSize;
		public SIF fMask;
		public int nMin;
		public int nMax;
		public int nPage;
		public int nPos;
		public int nTrackPos;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct PAINTSTRUCT {
		public IntPtr hdc;
		public int fErase;
		public Rectangle rcPaint;
		public int fRestore;
		public int fIncUpdate;
		/// <summary>
		/// SizeConst keeps the 32 reserved bytes inline, so the marshalled size matches the native
		/// structure.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public byte[] rgbReserved;
	}

	[DllImport("user32.dll")]
	public static extern int GetScrollInfo(IntPtr hWnd, SCROLLBAR fnBar, ref SCROLLINFO lpsi);
	[DllImport("user32.dll")]
	public static extern int DestroyMenu(IntPtr hMenu);
	/// <summary>
	/// msg is an int, so Msg values are cast; the result is pointer-sized because some messages
	/// return handles.
	/// </summary>
	[DllImport("user32.dll")]
	public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
	/// <summary>
	/// Grows the rectangle in place from client size to full window size for the given styles;
	/// bMenu is nonzero when the window has a menu.
	/// </summary>
	[DllImport("user32.dll")]
	public static extern int AdjustWindowRectEx(ref Rectangle lpRect, WS dwStyle, int bMenu, WS_EX dwExStyle);
	[DllImport("user32.dll")]
	public static extern int SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int X, int Y, int cx, int cy, SWP uFlags);
	[DllImport("user32.dll")]
	public static extern int GetWindowLong(IntPtr hWnd, WINDOWLONG nIndex);
	[DllImport("user32.dll")]
	public static extern int SetWindowLong(IntPtr hWnd, WINDOWLONG nIndex, int dwNewLong);
	[DllImport("user32.dll")]
	public static extern IntPtr GetTopWindow(IntPtr hWnd);
	[DllImport("user32.dll")]
	public static extern IntPtr GetWindow(IntPtr hWnd, GW uCmd);
	[DllImport("user32.dll")]
	public static extern int SetClassLong(IntPtr hWnd, CLASSLONG nIndex, int dwNewLong);
	/// <summary>
	/// dx and dy move the contents, with positive values moving right and down; the int pointer
	/// arguments are passed as 0, meaning null.
	/// </summary>
	[DllImport("user32.dll")]
	public static extern int ScrollWindowEx(IntPtr hWnd, int dx, int dy, int prcScroll, ref Rectangle prcClip, int hrgnUpdate, int prcUpdate, SW flags);
	[DllImport("user32.dll")]
	public static extern int GetScrollRange(IntPtr hWnd, SCROLLBAR nBar, out int lpMinPos, out int lpMaxPos);
	[DllImport("user32.dll")]
	public static extern int SetScrollRange(IntPtr hWnd, SCROLLBAR nBar, int nMinPos, int nMaxPos, int bRedraw);
	[DllImport("user32.dll")]
	public static extern int GetScrollPos(IntPtr hWnd, SCROLLBAR nBar);
	[DllImport("user32.dll")]
	public static extern int SetScrollPos(IntPtr hWnd, SCROLLBAR nBar, int nPos, int bRedraw);
	[DllImport("user32.dll")]
	public static extern int SystemParametersInfoW(SPI uiAction, int uiParam, IntPtr pvParam, SPIF fWinIni);
	/// <summary>
	/// nNumWindows is only a starting capacity. DeferWindowPos may return a new handle, which must
	/// replace the old one for the next call and for EndDeferWindowPos.
	/// </summary>
	[DllImport("user32.dll")]
	public static extern IntPtr BeginDeferWindowPos(int nNumWindows);
	[DllImport("user32.dll")]
	public static extern IntPtr DeferWindowPos(IntPtr hWinPosInfo, IntPtr hWnd, int hWndInsertAfter, int x, int y, int cx, int cy, uint uFlags);
	[DllImport("user32.dll")]
	public static extern int EndDeferWindowPos(IntPtr hWinPosInfo);
	/// <summary>
	/// BeginPaint fills lpPaint and must be matched by EndPaint with the same structure.
	/// </summary>
	[DllImport("user32.dll")]
	public static extern IntPtr BeginPaint(IntPtr hWnd, ref PAINTSTRUCT lpPaint);
	[DllImport("user32.dll")]
	public static extern int EndPaint(IntPtr hWnd, ref PAINTSTRUCT lpPaint);
	/// <summary>
	/// A nonzero bErase makes the next BeginPaint erase the background.
	/// </summary>
	[DllImport("user32.dll")]
	public static extern int InvalidateRect(IntPtr hWnd, ref Rectangle lpRect, int bErase);
	[DllImport("user32.dll")]
	public static extern int GetClientRect(IntPtr hWnd, ref Rectangle lpRect);
}
}
