/*
 * Exposes the native deferred positioning sequence, so several windows can be moved or resized as
 * one batch. BeginDeferWindowPos reserves room for a number of windows. Each DeferWindowPos call
 * queues one window and returns the handle to pass into the next call. EndDeferWindowPos applies
 * them all at once.
 */
using System;

namespace OSApi {

public class DeferMove {
	internal DeferMove() {}

	[Flags]
	public enum DeferFlags {
		SWP_NOSIZE = 0x0001,
		SWP_NOMOVE = 0x0002,
		SWP_NOZORDER = 0x0004,
		SWP_NOREDRAW = 0x0008,
		SWP_NOACTIVATE = 0x0010,
		SWP_FRAMECHANGED = 0x0020,  /* The frame changed: send WM_NCCALCSIZE */
		SWP_SHOWWINDOW = 0x0040,
		SWP_HIDEWINDOW = 0x0080,
		SWP_NOCOPYBITS = 0x0100,
		SWP_NOOWNERZORDER = 0x0200,  /* Don't do owner Z ordering */
		SWP_NOSENDCHANGING = 0x0400,  /* Don't send WM_WINDOWPOSCHANGING */

		SWP_DRAWFRAME = SWP_FRAMECHANGED,
		SWP_NOREPOSITION = SWP_NOOWNERZORDER,
        SWP_DEFERERASE = 0x2000,
        SWP_ASYNCWINDOWPOS = 0x4000,
	}

	public static IntPtr BeginDeferWindowPos(int nNumWindows) {
		return WinAPI.BeginDeferWindowPos(nNumWindows);
	}

	/// <summary>
	/// The flags are passed as their raw bit values; combine them with |.
	/// </summary>
	public static IntPtr DeferWindowPos(IntPtr hWinPosInfo, IntPtr hWnd, int hWndInsertAfter, int X, int Y, int cx, int cy, DeferFlags nFlags) {
		return WinAPI.DeferWindowPos(hWinPosInfo, hWnd, hWndInsertAfter, X, Y, cx, cy, (uint) nFlags);
	}

	public static int EndDeferWindowPos(IntPtr hWinPosInfo) {
		return WinAPI.EndDeferWindowPos(hWinPosInfo);
	}
}
}
