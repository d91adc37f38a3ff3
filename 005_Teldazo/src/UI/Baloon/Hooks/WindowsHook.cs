/*
 * Component that installs Windows hooks on a thread and raises their events. HookCurrentThread
 * takes the calling thread as ThreadID and installs one hook for each event that has handlers at
 * that moment; the hooks call back the On… methods, which raise the events. Dispose removes the
 * hooks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Teldazo.UI.Baloon.Hooks
{
	public class WindowsHook : Component
	{
		private int _threadID;
		private List<BaseHook> _hooks = new List<BaseHook>();

		public event KeyBoardHookEventHandler KeyBoardHook;
		public event MouseHookEventHandler MouseHook;
		public event CallWndProcHookEventHandler CallWndProcHook;
		public event CallWndProcRetHookEventHandler CallWndRetProcHook;

		public WindowsHook()
		{
		}

		public WindowsHook(IContainer container)
		{
			container.Add(this);
		}

		/// <summary>
		/// Native id of the thread the hooks are installed on.
		/// </summary>
		public int ThreadID
		{
			get { return _threadID; }
			set { _threadID = value; }
		}

		public void HookCurrentThread()
		{
#pragma warning disable 618
			// The hooks need the native thread id, not the managed one.
			_threadID = AppDomain.GetCurrentThreadId();
#pragma warning restore 618
			if (KeyBoardHook != null)
				AddHook(new KeyBoardHook());
			if (MouseHook != null)
				AddHook(new MouseHook());
			if (CallWndProcHook != null)
				AddHook(new CallWndProcHook());
			if (CallWndRetProcHook != null)
				AddHook(new CallWndProcRetHook());
		}

		private void AddHook(BaseHook hook)
		{
			hook.Hook(this, _threadID);
			_hooks.Add(hook);
		}

		internal void OnKeyBoardHook(object sender, KeyBoardHookEventArgs e)
		{
			if (KeyBoardHook != null)
				KeyBoardHook(sender, e);
		}

		internal void OnMouseHook(object sender, MouseHookEventArgs e)
		{
			if (MouseHook != null)
				MouseHook(sender, e);
		}

		internal void OnCallWndProcHook(object sender, CallWndProcHookEventArgs e)
		{
			if (CallWndProcHook != null)
				CallWndProcHook(sender, e);
		}

		internal void OnCallWndRetProcHook(object sender, CallWndProcRetHookEventArgs e)
		{
			if (CallWndRetProcHook != null)
				CallWndRetProcHook(sender, e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				foreach (BaseHook hook in _hooks)
					hook.Dispose();
				_hooks.Clear();
			}
			base.Dispose(disposing);
		}
	}
}
