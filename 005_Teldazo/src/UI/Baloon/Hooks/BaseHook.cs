/*
 * Base of the Windows hooks. Hook installs the hook of the kind named by Type on one thread through
 * SetWindowsHookEx; every callback with a non-negative code goes to the subclass's InvokeHookEvent
 * and is then passed on with CallNextHookEx. Dispose removes the hook.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Teldazo.UI.Baloon.Hooks
{
	public abstract class BaseHook : IDisposable
	{
		private IntPtr _hHook = IntPtr.Zero;
		/// <summary>
		/// Kept in a field so the callback is not collected while the hook is installed.
		/// </summary>
		private HookProc _hookProc;
		private WindowsHook _parent;

		protected BaseHook()
		{
			_hookProc = new HookProc(HookCallback);
		}

		public abstract HookType Type { get; }

		/// <summary>
		/// The component whose On… handlers receive this hook's events.
		/// </summary>
		public WindowsHook Parent
		{
			get { return _parent; }
		}

		protected abstract void InvokeHookEvent(int code, IntPtr wparam, IntPtr lparam);

		internal void Hook(WindowsHook parent, int threadID)
		{
			_parent = parent;
			_hHook = SetWindowsHookEx(Type, _hookProc, IntPtr.Zero, threadID);
			if (_hHook == IntPtr.Zero)
				throw new Win32Exception(Marshal.GetLastWin32Error());
		}

		private IntPtr HookCallback(int code, IntPtr wparam, IntPtr lparam)
		{
			// A negative code must go straight on to the next hook.
			if (code >= 0)
				InvokeHookEvent(code, wparam, lparam);
			return CallNextHookEx(_hHook, code, wparam, lparam);
		}

		public void Dispose()
		{
			if (_hHook != IntPtr.Zero)
			{
				UnhookWindowsHookEx(_hHook);
				_hHook = IntPtr.Zero;
			}
		}

		[DllImport("user32", SetLastError = true)]
		private static extern IntPtr SetWindowsHookEx(HookType idHook, HookProc lpfn, IntPtr hMod, int dwThreadId);

		[DllImport("user32")]
		private static extern int UnhookWindowsHookEx(IntPtr hhk);

		[DllImport("user32")]
		private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);
	}
}
