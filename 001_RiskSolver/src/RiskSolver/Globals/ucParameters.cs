/*
 * Hosts a native property-editing window inside this user control. The window is created as a
 * child of the control's handle and sized to fill it. It is resized along with the control and
 * disposed when the handle is destroyed. If the constructor's attempt to create it fails, every
 * resize tries again, and the exposed properties read straight from the hosted window.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Windows.Forms;
using Teldazo.Controls;
using Teldazo.UI;
using RiskSolver;
using RiskSolver.RSE;

namespace RiskSolver.Globals
{
    /// <summary>
    /// Summary description for ucParameters.
    /// </summary>
    class ucParameters : ucParamsBase
    {
        /// <summary>
        /// The hosted property window; it is null until created and becomes null again after the
        /// handle is destroyed.
        /// </summary>
        RiskSolver.RSE.SolverItemProperties _items;
        private System.ComponentModel.IContainer components;

        public ucParameters()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
            CreatePropWindow();
        }

        // fonts (zoom)
        public void DoFontZoom(int delta)
        {
            _items.DoFontZoom(delta);
        }

        /// <summary>
        /// Returns at once when the window already exists, so calling it on every resize costs
        /// little. Reading Handle makes sure the control's handle exists before the window is
        /// parented to it. Any exception is swallowed, so a failure leaves the control empty
        /// instead of breaking construction.
        /// </summary>
        private void CreatePropWindow()
        {
            try
            {
                if (_items != null)
                    return;
                _items = Global.ResourceLocator.CreateSolverItemProps();

                _items.Create(this.Handle);
                _items.HandleZoom(false);

                // Fills the whole control; for example, a 260x361 control gets a window at 0,0
                // sized 260x361.
                _items.Repos(0, 0, this.Width, this.Height);
                _items.Visible = true;
            }
            catch
            {
                if (_items != null)
                    _items.Dispose();
                _items = null;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            CreatePropWindow();          // First time, if construction failed
            if (_items != null)
                _items.Resize(this.Width, this.Height);
            base.OnResize(e);
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            // Clearing the field after disposal lets the next resize build a fresh window once a
            // new handle exists.
            if (_items != null)
                _items.Dispose();
            _items = null;
            base.OnHandleDestroyed(e);
        }

        public SolverItemProperties Props { get { return _items; } }
        /// <summary>
        /// This property and the next read the hosted window directly, so they hold only while it
        /// exists.
        /// </summary>
        public bool NeedSilent { get { return _items.NeedSilent; } }
        public bool IsInEditMode { get { return _items.IsInEditMode; } }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ucParameters
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ucParameters";
            this.Size = new System.Drawing.Size(260, 361);
            this.ResumeLayout(false);

        }


        #endregion

    }
}
