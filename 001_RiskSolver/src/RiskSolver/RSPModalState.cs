/*
 * Disables every visible top-level open form for the instance's lifetime, recording each one's
 * prior Enabled flag, so a dialog shown meanwhile alone takes input. Dispose restores those flags,
 * so construction and disposal must pair.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace RiskSolver
{
    // <summary>
    // As there's no way to set modal = true, we need to scan an app's forms, selectively disable them,
    // and then reenable when complete. This class implements the appropriate state-machine behavior.
    // Instantiate locally with "using" to automatically restore the previous state when complete.
    // </summary>
    class RSPModalState : IDisposable
    {
        // list of loaded forms that we disabled
        internal List<Form> _arrFrms = new List<Form>();
        // original Enabled state of each form, restored in Dispose()
        internal List<bool> _arrEnabled = new List<bool>();

        internal RSPModalState()
        {
            // save current Form list; a modal form replaces all others collected so far
            foreach (Form frm in Application.OpenForms)
            {
                // Hidden forms and forms parented to another control are skipped.
                if (frm.Visible && frm.Parent == null)
                {
                    if (frm.Modal == false)
                    {
                        _arrFrms.Add(frm);
                        _arrEnabled.Add(frm.Enabled);
                    }
                    else
                    {
                        // The break stops the scan, so only that modal form is disabled and later
                        // forms keep their state.
                        _arrFrms.Clear();
                        _arrEnabled.Clear();
                        _arrFrms.Add(frm);
                        _arrEnabled.Add(frm.Enabled);
                        break;
                    }
                }
            }

            foreach (Form frm in _arrFrms)
            {
                frm.Enabled = false;
            }
        }

        public void Dispose()
        {
            // in reverse order of loaded
            for (int j = _arrFrms.Count - 1; j >= 0; j--)
            {
                // An exception restoring one form is swallowed so the rest are still restored.
                try
                {
                    _arrFrms[j].Enabled = _arrEnabled[j];
                }
                catch { }
            }

            // Clearing the lists makes a second Dispose a no-op.
            _arrFrms.Clear();
            _arrEnabled.Clear();
        }
    }
}
