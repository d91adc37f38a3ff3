/*
 * Hosts a property window created through Global.ResourceLocator in place of the designer's
 * PropertyGrid, which stays hidden. The window is created lazily against this control's handle,
 * sized to fill the control on each resize, and disposed when the handle is destroyed. Edits to
 * three named properties in the grid raise StartRefresh with a code for the property that changed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.XPath;
using RiskSolver;
using Microsoft.Win32;
using System.IO;


namespace RiskSolver.Globals
{
	/// <summary>
	/// Statistics property panel.
	/// </summary>
    internal class ucStatistics : ucParamsBase
    {
        private RiskSolver.RSE.SolverItemProperties _items;
        internal event refreshChart StartRefresh;

        private System.ComponentModel.IContainer components = null;
        public System.Windows.Forms.PropertyGrid propStatistics;


        public ucStatistics()
        {
            InitializeComponent();
            // Reading Handle inside CreatePropWindow forces the window handle to exist, so the
            // property window can be created during construction.
            CreatePropWindow();

        }
        public void DoFontZoom(int delta)
        {
            _items.DoFontZoom(delta);
        }
        private void propParameters_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            // Lower Cutoff raises 1, Likelihood 2 and Upper Cutoff 3; edits to any other property
            // raise no refresh.
            if ((e.ChangedItem.Label == "Lower Cutoff"))
            {
                StartRefresh?.Invoke(1);
            }
            else if ((e.ChangedItem.Label == "Likelihood"))
            { StartRefresh?.Invoke(2); }
            else if ((e.ChangedItem.Label == "Upper Cutoff"))
            { StartRefresh?.Invoke(3); }
        }


        private void CreatePropWindow()
        {
            try
            {
                // Returns early once created, so the repeated calls from OnResize create the
                // window only once; after an exception the next resize tries again.
                if (_items != null)
                    return;
                _items = Global.ResourceLocator.CreateSolverItemProps();
                _items.HandleZoom(false);
                _items.Create(Handle);
                _items.Repos(0, 0, Width, Height);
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
            // Retries creation when _items is null, such as after the handle was destroyed.
            CreatePropWindow();
            if (_items != null)
                _items.Resize(Width, Height);
            base.OnResize(e);
        }
        protected override void OnHandleDestroyed(EventArgs e)
        {
            if (_items != null)
                _items.Dispose();
            _items = null;
            base.OnHandleDestroyed(e);
        }

        public RiskSolver.RSE.SolverItemProperties Props
        {
            get { return _items; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.propStatistics = new System.Windows.Forms.PropertyGrid();
            this.SuspendLayout();
            // 
            // propStatistics
            // 
            this.propStatistics.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propStatistics.Location = new System.Drawing.Point(0, 0);
            this.propStatistics.Name = "propStatistics";
            this.propStatistics.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.propStatistics.Size = new System.Drawing.Size(260, 361);
            this.propStatistics.TabIndex = 0;
            this.propStatistics.ToolbarVisible = false;
            this.propStatistics.Visible = false;
            this.propStatistics.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.propParameters_PropertyValueChanged);
            // 
            // ucStatistics
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.propStatistics);
            this.Name = "ucStatistics";
            this.Size = new System.Drawing.Size(260, 361);
            this.ResumeLayout(false);

        }
    }
}
