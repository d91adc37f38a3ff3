/*
 * Decodes paint, erase and resize messages into GDI+ objects and native paint calls. A WM_PAINT is
 * handled in this order: BeginPaint, GetGraphics, drawing, then EndPaint. EndPaint must get the
 * same object, which carries the boxed PAINTSTRUCT between the calls.
 */
using System.Drawing;
using System.Windows.Forms;

namespace OSApi {
public class OSPaint {
	internal OSPaint() {}

	public class WM_ERASEBKGND {
		internal WM_ERASEBKGND() {}

		public static Graphics CreateGraphics(ref Message m) {
			// The WParam of WM_ERASEBKGND is the device context to erase into.
			return Graphics.FromHdc(m.WParam);
		}
	}

	public class WM_PAINT {
		internal WM_PAINT() {}
		public static object BeginPaint(ref Message m) {
			WinAPI.PAINTSTRUCT ps = new WinAPI.PAINTSTRUCT();
			WinAPI.BeginPaint(m.HWnd, ref ps);
			return ps;
		}

		public static Graphics GetGraphics(object objPaint) {
			WinAPI.PAINTSTRUCT ps = (WinAPI.PAINTSTRUCT) objPaint;
			return Graphics.FromHdc(ps.hdc);
		}

    public static void EndPaint(ref Message m, object objPaint) {
			WinAPI.PAINTSTRUCT ps = (WinAPI.PAINTSTRUCT) objPaint;
			WinAPI.EndPaint(m.HWnd, ref ps);
		}
	}

	public class WM_SIZE	{
		internal WM_SIZE() {}

		// se podria utilizar para invalidar solo una parte de la pantalla
		public static void InvalidateRect(ref Message m) {
			// lparam trae el ClientSize
			Rectangle rc = new Rectangle(0, 0, 
				((int) m.LParam) &  0xFFFF, ((int) m.LParam) >> 16);
			// LParam holds the width in its low word and the height in its high word; 0x00C80064
			// gives a 100 by 200 rectangle, which is invalidated without erasing the background.
			WinAPI.InvalidateRect(m.HWnd, ref rc, OSWnd.Types.OSBoolean(false));
		}

		public static Rectangle GetClientRect(ref Message m) {
			Rectangle rc = new Rectangle();
			WinAPI.GetClientRect(m.HWnd, ref rc);
			return rc;
		}
	}
}
}
