/*
 * Base user control for chart settings panels: a derived panel reads chart values through
 * GetChartProp, which raises ChartPropGet, and reports user edits through OnChartPropChange, which
 * raises ChartPropChange. The host that subscribes to both events holds the actual chart state.
 * Each property travels as a ChartPropChangeData keyed by a short name string. The _bInLoad flag
 * is shared with derived panels, which set it while filling their controls so that the resulting
 * control events are not sent back as edits.
 */
namespace RiskSolver.Globals
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

    /// <summary>
    /// Summary description for ucParamsBase.
    /// </summary>
    internal class ucParamsBase : UserControl
    {
        internal delegate void ChartPropChangeHandler(Control sender, ChartPropChangeData prop);
        public event ChartPropChangeHandler ChartPropChange;

        /// <summary>
        /// The host answers with the property's current value; if several handlers are attached,
        /// Invoke returns only the last one's result.
        /// </summary>
        internal delegate object ChartPropGetHandler(Control sender, ChartPropChangeData prop);
        public event ChartPropGetHandler ChartPropGet;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// While true, OnChartPropChange drops every change, and the handlers in ucChartAxis return
        /// early.
        /// </summary>
        protected bool _bInLoad = false;

        public ucParamsBase()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			try
			{
                // Passing true forces a load even when a derived panel would otherwise wait for
                // its first initialisation, as ucChartAxis does with _bFirstInit.
                LoadParams(true);
			}
			catch(Exception err)
			{
                Global.ShowError(err);
			}
			finally
			{
                // Cleared here too, because an exception in LoadParams skips the derived panel's
                // own reset and would leave every later edit suppressed.
                _bInLoad = false;
			}
		}

        protected virtual void OnChartPropChange(ChartPropChangeData prop)
		{
            if (_bInLoad)
                return;

            if (ChartPropChange != null)
                ChartPropChange.Invoke(this, prop);
		}

        /// <summary>
        /// With no ChartPropGet handler, the caller's Default is returned unchanged.
        /// </summary>
        protected virtual object GetChartProp(string strName, object Default)
		{
            if (ChartPropGet != null)
                return ChartPropGet.Invoke(this, new ChartPropChangeData(strName, Default));
            else
                return Default;
		}

        protected virtual object GetChartIndex1Prop(string strName, int nIndex1, object Default)
		{
            if (ChartPropGet != null)
                return ChartPropGet.Invoke(this, new ChartPropChangeData(strName, nIndex1, Default));
            else
                return Default;
        }

        /// <summary>
        /// Unlike the overload that takes a default, this one falls back to ChartProps.GetDefault
        /// for the name when no handler is attached.
        /// </summary>
        protected virtual object GetChartProp(string strName)
        {
            if (ChartPropGet != null)
                return ChartPropGet.Invoke(this, new ChartPropChangeData(strName));
            else
                return ChartProps.GetDefault(strName);
        }

        public virtual void LoadParams(bool bImmediate)
        {
        }

        public virtual void SaveParams()
        {
        }

        /// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{   
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
		#endregion

        internal class ChartPropChangeData
        {
            private string _strName;
            private object _Value;
            private int _nIndex1 = -1;

            public ChartPropChangeData(string strName)
            {
                _strName = strName;
                _Value = null;
            }

            /// <summary>
            /// The index is also stored as the value. C# picks this overload over the object one
            /// whenever an int is passed, so ChartPropChangeData("CAxDPla", 3) sets both Value and
            /// Index1 to 3.
            /// </summary>
            public ChartPropChangeData(string strName, int nIndex1)
            {
                _strName = strName;
                _nIndex1 = nIndex1;
                _Value = nIndex1;
            }

            public ChartPropChangeData(string strName, object Value)
            {
                _strName = strName;
                _Value = Value;
            }

            public ChartPropChangeData(string strName, int nIndex1, object Value)
            {
                _strName = strName;
                _nIndex1 = nIndex1;
                _Value = Value;
            }

            public string Name
            {
                get
                {
                    return this._strName;
                }
            }

            public object Value
            {
                get
                {
                    return this._Value;
                }
            }

            public int Index1
            {
                get { return _nIndex1; }
            }
        }
    }
}
