/*
 * Provides a text box with a picker button for entering a spreadsheet range reference, either by
 * typing or by clicking cells in the sheet. The button runs SelectRange, which hides the outermost
 * form, shows a RefEditRangeForm and pumps messages until that form reports a mouse-up or a close
 * request. While a session is active, a WndMsgInterface handed to Globals.Current.ConfigRefEdit
 * forwards mouse messages to WkbMsgHandler. WkbMsgHandler reads the new selection, normalises it
 * with FixAddress and keeps it only if the RefEditValidate handlers accept it. BeginRefEdit runs
 * on focus, and EndRefEdit runs on leave, on handle destruction or after a temporary picker
 * session, so each control holds at most one registered interface.
 */
using System;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;
using Teldazo.Controls;
using Teldazo.UI.Baloon;

namespace Teldazo.UI
{
	[System.ComponentModel.Designer("System.Windows.Forms.Design.ParentControlDesigner,System.Design", typeof(System.ComponentModel.Design.IDesigner))]
	[System.Drawing.ToolboxBitmap(typeof(System.Windows.Forms.TextBox))]
	public class RefEditControl : UserControl
	{
		/// <summary>
		/// Inner text box that clears a default text with a single keypress and reads as empty when
		/// its address lies on a sheet that is not a worksheet.
		/// </summary>
		internal class RefEditTextBox : TextBox
		{
			public RefEditTextBox()
			{
				;
			}
			protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
			{
				// The cast assumes the box sits directly inside a RefEditControl; if it does not,
				// the cast throws.
				if (keyData == Keys.Delete || keyData == Keys.Back)
				{
					RefEditControl parent = (RefEditControl)this.Parent;
					// While the box still shows DefaultText (compared ignoring case), one Delete
					// or Backspace wipes the whole text; returning false lets normal key
					// processing continue on the now-empty box.
					if (parent.DefaultText != "" && string.Compare(parent.DefaultText, this.Text, true) == 0)
					{
						this.Text = "";
						return false;
					}
				}
				return base.ProcessCmdKey(ref msg, keyData);
			}

			public override string Text
			{
				get
				{
					// Every read asks Excel to resolve the text; an unresolvable address raises an
					// exception that is swallowed, and the raw text is returned.
					string txt = base.Text;
					if (txt != "")
					{
						try
						{
							Excel.Range r = Globals.Current.Application.Range[txt];
							if (r.Worksheet.Type != Excel.XlSheetType.xlWorksheet)
								return "";
						}
						catch
						{
						}
					}
					return txt;
				}
				set
				{
					base.Text = value;
				}
			}
		}

		/// <summary>
		/// True while SelectRange's message loop should keep running; the picker form's mouse-up
		/// and close events clear it.
		/// </summary>
		private bool _bSelectRange = false;
		private Excel.Worksheet _wksActive;
		private bool _bFocused;
		private WndMsgInterface _WndMsgInterface;
		/// <summary>
		/// Non-null exactly while a session started by BeginRefEdit or SelectRange is registered;
		/// EndRefEdit calls ClearRefEdit only in that case.
		/// </summary>
		private WndMsgInterface _wndMsgInterface;
	    private RECModalState _nModalState;

		public event RefEditValidateHandler RefEditValidate;
		public event EventHandler AddressChanged;
		public event EventHandler DoSelect;
		#region Properties
		/// <summary>
		/// Keeps the button square, with its side equal to the control height, at the right edge
		/// and gives the text box the rest; a 172x20 control gets a 20x20 button at left 152 and a
		/// 152-wide text box.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
            this._Button.Height = this.Height;
			this._Button.Width = this._Button.Height;
			this._Button.Left = this.Width - this._Button.Width;
			this._Text.Width = this.Width - this._Button.Width;
            this._Text.Height = this.Height;
		}
		
		/// <summary>
		/// Last accepted address; a rejected pick or a failed validation reverts the text to it.
		/// </summary>
		private string _strOld = "";
		private string _strNew = "";
		private RefStyle _nStyle = RefStyle.refExternalAddress;
		/// <summary>
		/// Lets RefEditControl_Resize repeat the layout only on the first size change.
		/// </summary>
		private bool _bOnce = true;
		private string _strDefault = "";
		public RefEditControl()
		{
			_WndMsgInterface = new WndMsgInterface(this);
			InitializeComponent();
			this._Button.BackgroundImage = imgListButton.Images[Globals.Current.ExcelVersion < 12 ? 1 : 0];
		}
		#endregion

        public RECModalState ModalState
        {
            get { return _nModalState; }
            set { _nModalState = value; }
        }

		public string DefaultText
		{
			get { return _strDefault; }
			set { _strDefault = value; }
		}

		/// <summary>
		/// Set on Enter and cleared on Leave; while it is true, every address change also raises
		/// DoSelect.
		/// </summary>
		public bool IsFocused
		{
			get { return _bFocused; }
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
		}
		#region Properties

		public RefStyle RefStyle
		{
			get { return _nStyle; }
			set { _nStyle = value; }
		}
		/// <summary>
		/// Reads go through RefEditTextBox.Text, so an address on a non-worksheet sheet reads as
		/// empty; writes raise TextChanged and therefore AddressChanged.
		/// </summary>
		public string Address
		{
			get
			{
				return _Text.Text;
			}
			set
			{
				_Text.Text = value;
			}
		}
		public override string Text
		{
			get
			{
				return this.Address;
			}
			set
			{
				this.Address = value;
			}
		}
		/// <summary>
		/// Passed to GetRangeName in FixAddress as the sheet that names are resolved against.
		/// </summary>
		public Excel.Worksheet ActiveWorksheet
		{
			get { return _wksActive; }
			set { _wksActive = value; }
		}
		/// <summary>
		/// Address produced by the most recent mouse pick, or the restored old value if that pick
		/// was rejected.
		/// </summary>
		public string NewAddress
		{
			get { return _strNew; }
		}
		public TextBox TextBoxControl
		{
			get
			{
				return _Text;
			}
		}
		public Button ButtonControl
		{
			get
			{
				return _Button;
			}
		}
		#endregion

		/// <summary>
		/// Takes only the top-left cell under refSingleCellSel, only the first area under
		/// refAreaSel (single-cell wins if both flags are set), and otherwise the whole range. The
		/// result is an absolute external A1 address passed through GetRangeName;
		/// refRelativeAddress then strips every $, so $A$1:$B$2 becomes A1:B2.
		/// </summary>
		private string FixAddress(Excel.Range r)
		{
			string strAddress;
			if ((_nStyle & RefStyle.refSingleCellSel) != 0)
			{
				strAddress = ((Excel.Range)r.Cells[1, 1]).Address[true, true, Excel.XlReferenceStyle.xlA1, true, Type.Missing];
			}
			else if ((_nStyle & RefStyle.refAreaSel) != 0)
			{
				strAddress = r.Areas[1].Address[true, true, Excel.XlReferenceStyle.xlA1, true, Type.Missing];
			}
			else
			{
				strAddress = r.Address[true, true, Excel.XlReferenceStyle.xlA1, true, Type.Missing];
			}
			string strRange = Globals.Current.GetRangeName(strAddress, this._wksActive);
			if ((this._nStyle & RefStyle.refRelativeAddress) != 0)
				strRange = strRange.Replace("$", "");

			return strRange;
		}
		public void SelectRange()
		{
			// A size of -1 fails both non-negative checks, so the picker form keeps its own
			// caption size.
			SelectRange("", new System.Drawing.Size(-1, -1));
		}
        /// <summary>
        /// Returns false and does nothing if the current selection is not a range or cannot be
        /// read, if a pick is already running, or if no ancestor is a Form. Otherwise it blocks
        /// until the pick ends and returns true.
        /// </summary>
        public bool SelectRange(string strCaption, System.Drawing.Size size)
        {
            try
            {
                object sel = Globals.Current.Application.Selection;
                if (sel != null && !(sel is Excel.Range))
                    return false;
            }
            catch
            {
                return false;
            }
            
            if(_bInSelectRange)
                return false;

            Globals.Current.Application.StatusBar = "Start select";
            
            _bInSelectRange = true;
            // Find the top control
            Control parent = null;
            // The loop does not stop at the first Form, so the outermost form is the one hidden
            // and restored.
            for (Control c = this.Parent; c != null; c = c.Parent)
            {
                if (c is Form)
                    parent = c;
            }
            if (parent == null)
            {
                _bInSelectRange = false;
                return false;
            }
            //call the Dialog with delegate passed
            _refEditRangeForm = new RefEditRangeForm();
            _refEditRangeForm.RequestClose += new RequestClose(RefEditRangeForm_RequestClose);
            _refEditRangeForm.MouseKeyUp += new EventHandler(refEditRangeForm_MouseKeyUp);
            //hide the top level control
            parent.Visible = false;
            // Snapshot of the current text, used to revert the box if the picked address is
            // rejected.
            _strOld = _Text.Text;
            _bSelectRange = true;
            if (!String.IsNullOrEmpty(strCaption))
                _refEditRangeForm.CaptionText = strCaption;
            if (size.Width >= 0 && size.Height >= 0)
                _refEditRangeForm.TextSize = size;

            _refEditRangeForm.Show();
            Globals.Current.FocusExcel();
            bool bTempInit = false;
            // Without a focus session, one is registered only for this pick and ended after it, so
            // no registration outlives the picker.
            if (_wndMsgInterface == null)
            {
                _wndMsgInterface = new WndMsgInterface(this);
                Globals.Current.ConfigRefEdit(_wndMsgInterface);
                bTempInit= true;
            }
            try
            {
                // Busy loop that runs until one of the picker form's handlers clears
                // _bSelectRange; an exception from any handler run by DoEvents ends the loop
                // silently.
                while (_bSelectRange)
                {
                    System.Windows.Forms.Application.DoEvents();
                }
            }
            catch (System.Exception)
            {
            }
            // Clearing the field before the parent reappears makes later clicks in WkbMsgHandler
            // end picking themselves.
            _refEditRangeForm.Close();
            _refEditRangeForm.Dispose();
            _refEditRangeForm = null;

            //show the hidden control
            parent.Visible = true;

            if (bTempInit)
                this.EndRefEdit();

            _bInSelectRange = false;
            _Text.Focus();
            return true;
        }

        private void refEditRangeForm_MouseKeyUp(object sender, EventArgs e)
        {
            _bSelectRange = false;
        }

        private void RefEditRangeForm_RequestClose(object sender, bool bKeyClicked)
        {
            _bSelectRange = false;
        }
		private bool _bInSelectRange;
		private RefEditRangeForm _refEditRangeForm;
		
		/// <summary>
		/// Walks to the outermost ancestor of any type, or returns this control if it has no
		/// parent.
		/// </summary>
		private Control TopControl
		{
			get
			{
				Control c = this;
				for (Control e = c.Parent; e != null; e = e.Parent)
				{
					c = e;
				}
				return c;
			}
		}
		protected virtual bool OnRefEditValidate(string strNew)
		{
			// With no subscribers, every address is accepted.
			return RefEditValidate == null || RefEditValidate(this, strNew);
		}
		public void OnDoSelect()
		{
			if (DoSelect != null)
				DoSelect(this, new EventArgs());
		}
		/// <summary>
		/// Raised on every text change, whether typed, picked or set in code.
		/// </summary>
		protected void OnAddressChanged()
		{
			if (AddressChanged != null)
				AddressChanged(this, new EventArgs());
			if (_bFocused)
				this.OnDoSelect();
		}
		/// <summary>
		/// Repeats the OnSizeChanged layout, but only for the first SizeChanged event.
		/// </summary>
		private void RefEditControl_Resize(object sender, EventArgs e)
		{
			if (this._bOnce)
			{
                this._Button.Height = this.Height;
				this._Button.Width = this._Button.Height;
				this._Button.Left = this.Width - this._Button.Width;
				this._Text.Width = this.Width - this._Button.Width;
                this._Text.Height = this.Height;
				this._bOnce = false;
			}
		}

		/// <summary>
		/// Converts a reference to an absolute external address and removes the workbook prefix
		/// when the range is in the active workbook, so "[Book1]Sheet1!$A$1" becomes "Sheet1!$A$1".
		/// A reference that cannot be resolved is returned unchanged.
		/// </summary>
		private static string GetRangeAddress(string strRange)
		{
			try
			{
				Excel.Range r = Globals.Current.Application.Range[strRange];
				string strAddress = r.Address[true, true, Excel.XlReferenceStyle.xlA1, true, Type.Missing];
				if (((Excel._Workbook)(r.Worksheet.Parent)).Name == Globals.Current.Application.ActiveWorkbook.Name)
				{
					strAddress = strAddress.Replace(Globals.Current.Application.ActiveWorkbook.Name, "");
					strAddress = strAddress.Replace("[]", "");
				}
				return strAddress;
			}
			catch (Exception)
			{
				return strRange;
			}
		}
		/// <summary>
		/// The session is ended before validating. If the owning form is modal, the Excel main
		/// window is disabled again with EnableWindow(…, 0).
		/// </summary>
		private void _Text_Leave(object sender, EventArgs e)
		{
			EndRefEdit();

			ValidateValue();
			_bFocused = false;

			Form mineOrParent = this.ParentForm;
			if (mineOrParent != null && mineOrParent.Modal)
			{
				WindowsAPI.EnableWindow(Globals.Current.ExcelMainHWnd, 0);
			}
		}

		/// <summary>
		/// Normalises the text with FixAddress when it resolves, and otherwise uses the raw text.
		/// Handlers are consulted only if the result differs from _strOld, and the method returns
		/// false only when they reject it; an exception from a handler is swallowed and leaves the
		/// result true. The box text is never changed here.
		/// </summary>
		private bool ValidateValue()
		{
			bool bRes = true;
			string strTemp = this._Text.Text;
			try
			{
				strTemp = FixAddress(Globals.Current.Application.Range[strTemp]);
			}
			catch (Exception)
			{
			}
			try
			{
				if (strTemp != _strOld)
				{
					if(!(bRes = OnRefEditValidate(strTemp)))
						strTemp = _strOld;
				}
			}
			catch (Exception)
			{
				strTemp = _strOld;
			}
			return bRes;
		}

		private void _Text_Enter(object sender, EventArgs e)
		{
			// Registers a session on focus, so clicks in the sheet reach WkbMsgHandler while
			// typing.
			BeginRefEdit();
			_bFocused = true;
		}
		private void _Button_Click(object sender, EventArgs e)
		{
			SelectRange();
		}
		/// <summary>
		/// Clears any registration still held when the window goes away.
		/// </summary>
		protected override void OnHandleDestroyed(EventArgs e)
		{
			EndRefEdit();
			base.OnHandleDestroyed(e);
		}

        /// <summary>
        /// Does nothing if a session is already registered. The modal flag is passed only for
        /// non-Normal states, and the current text becomes the revert point.
        /// </summary>
        private void BeginRefEdit()
        {
            if(_wndMsgInterface != null)
                return;
            _wndMsgInterface = new WndMsgInterface(this);
            Globals.Current.ConfigRefEdit(_wndMsgInterface);
            if(this._nModalState != RECModalState.Normal)
                Globals.Current.RefEditSetModalState(_nModalState == RECModalState.Modal);
            _strOld = _Text.Text;
        }

        private void EndRefEdit()
        {
            if (_wndMsgInterface != null)
            {
                Globals.Current.ClearRefEdit();
                _wndMsgInterface = null;
            }
        }


		/// <summary>
		/// Handles Win32 mouse messages forwarded through WndMsgInterface; every path returns the
		/// result of Globals.Current.DefaultWinProc.
		/// </summary>
		internal int WkbMsgHandler(int nMsg, int wParam, int lParam)
		{
			const uint WM_MOUSEMOVE = 0x0200;
			const uint WM_LBUTTONDOWN = 0x0201;
			const uint WM_LBUTTONUP = 0x0202;

			switch ((uint)nMsg)
			{
				case WM_LBUTTONDOWN:
					#region WM_LBUTTONDOWN message handler

					RefStyle refStyle = RefStyle;
					Excel.Range extraCell = null;
					// Only the exact refMultiAreasSel value takes this path. If the typed text
					// ends with the list separator (for example "A1:B2," when it is a comma), the
					// part before it is resolved and later unioned with the new pick, so a click
					// appends an area.
					if (refStyle == RefStyle.refMultiAreasSel)
					{
						string strListSeperator = (string)(Globals.Current.Application.get_International(Excel.XlApplicationInternational.xlListSeparator));
						string strAddress = this._Text.Text.Trim();
						if (strAddress.Length > strListSeperator.Length && strAddress.Substring(strAddress.Length - strListSeperator.Length) == strListSeperator)
						{
							strAddress = strAddress.Substring(0, strAddress.Length - strListSeperator.Length);
							try
							{
								extraCell = Globals.Current.Application.Range[strAddress];
							}
							catch (Exception)
							{
							}
						}
					}
					string strPreviousArea = "";
					try
					{
						// For styles other than multi-area and single-cell, the first selected
						// area before the click is remembered.
						if (refStyle != RefStyle.refMultiAreasSel && refStyle != RefStyle.refSingleCellSel && Globals.Current.Application.Selection != null)
						{
							strPreviousArea = ((Excel.Range)(Globals.Current.Application.Selection)).Areas[1].Address[true, true, Excel.XlReferenceStyle.xlA1, true, Type.Missing];
						}
					}
					catch
					{
					}

					// Default processing runs first, so Selection already reflects the click when
					// it is read below.
					int nRes = Globals.Current.DefaultWinProc();
					bool bTempCont = true;
					// Runs once. If the click left several areas selected, the first area whose
					// address differs from the remembered one is selected, leaving a single area;
					// on any error the remembered area is reselected instead.
					do
					{
						try
						{
							if (strPreviousArea != "" & bTempCont)
							{
								Excel.Range r = (Excel.Range)Globals.Current.Application.Selection;
								if (r.Areas.Count > 1)
								{
									for (int i = 1; i <= r.Areas.Count; i++)
									{
										Excel.Range r2 = r.Areas[i];
										if ((string)(r2.Address[true, true, Excel.XlReferenceStyle.xlA1, true, Type.Missing]) != strPreviousArea)
										{
											r2.Select();
											break;
										}
									}
								}
							}
						}
						catch
						{
							try
							{
								if (strPreviousArea != "")
								{
									bTempCont = false;
									((Excel.Range)Globals.Current.Application.Range[strPreviousArea]).Select();
								}
							}
							catch
							{
							}
						}
					}
					while (false);

					Excel.Range currCell = null;
					try
					{

						// Single-cell style reads ActiveCell rather than the whole selection.
						currCell = refStyle != RefStyle.refSingleCellSel ? (Excel.Range)(Globals.Current.Application.Selection) : Globals.Current.Application.ActiveCell;
					}
					catch
					{
					}
					if (currCell != null)
					{
						try
						{
							// A merged selection is reduced to its first cell.
							if ((bool)(currCell.MergeCells))
							{
								currCell = (Excel.Range)currCell.get_Item(1, Type.Missing);
							}
						}
						catch (Exception)
						{
						}
						Excel.Worksheet activeWks = (Excel.Worksheet)Globals.Current.Application.ActiveSheet;
						if (extraCell != null)
						{
							currCell = Globals.Current.Application.Union(currCell, extraCell, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
						}
						try
						{
							// Accepted picks update the box, put the caret at the end of the text
							// and reselect the cells. A rejected pick or any exception restores
							// both the text and _strNew to _strOld.
							this._strNew = FixAddress(currCell);
                            if (OnRefEditValidate(_strNew))
                            {
                                this._Text.Text = _strNew;
                                this._Text.Select(_strNew.Length, 1);
                                currCell.Select();
                            }
                            else
                            {
                                _strNew = this._Text.Text = this._strOld;
                            }
						}
						catch
						{
                            _strNew = this._Text.Text = this._strOld;
						}
					}

					// Outside a SelectRange session, a click in the sheet ends picking and returns
					// focus to the control.
					if (this._refEditRangeForm == null)
					{
						_bSelectRange = false;
						this.Focus();
					}
					return nRes;
				#endregion

				case WM_MOUSEMOVE:
					#region WM_MOUSEMOVE message handler
					return Globals.Current.DefaultWinProc();
				#endregion

				case WM_LBUTTONUP:
					// Same ending as the click path, but only while a pick is flagged and no
					// picker form is open.
					if (_bSelectRange)
					{
						if (this._refEditRangeForm == null)
						{
							_bSelectRange = false;
							this.Focus();
						}
					}
					return Globals.Current.DefaultWinProc();
				default:
					return Globals.Current.DefaultWinProc();
			}
		}

		private void _Text_TextChanged(object sender, EventArgs e)
		{
			OnAddressChanged();
		}

		#region IValueWithModified Members

		public virtual bool Modified
		{
			get
			{
				return _Text.Modified;
			}
			set
			{
				_Text.Modified = value;
			}
		}

		/// <summary>
		/// The revert point advances only after validation succeeds, so later checks compare
		/// against the committed value.
		/// </summary>
		public virtual void CommitValue()
		{
			if (ValidateValue())
			{
				_strOld = this._Text.Text;

			}
		}
		#endregion


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RefEditControl));
            this._Text = new RefEditControl.RefEditTextBox();
            this._Button = new System.Windows.Forms.Button();
            this.imgListButton = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // _Text
            // 
            this._Text.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._Text.Location = new System.Drawing.Point(0, 0);
            this._Text.Name = "_Text";
            this._Text.Size = new System.Drawing.Size(150, 20);
            this._Text.TabIndex = 0;
            this._Text.TextChanged += new System.EventHandler(this._Text_TextChanged);
            this._Text.Enter += new System.EventHandler(this._Text_Enter);
            this._Text.Leave += new System.EventHandler(this._Text_Leave);
            // 
            // _Button
            // 
            this._Button.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._Button.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this._Button.ImageList = this.imgListButton;
            this._Button.Location = new System.Drawing.Point(150, 0);
            this._Button.Name = "_Button";
            this._Button.Size = new System.Drawing.Size(22, 20);
            this._Button.TabIndex = 1;
            this._Button.TabStop = false;
            this._Button.UseVisualStyleBackColor = true;
            this._Button.Click += new System.EventHandler(this._Button_Click);
            // 
            // imgListButton
            // 
            this.imgListButton.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgListButton.ImageStream")));
            this.imgListButton.TransparentColor = System.Drawing.Color.Transparent;
            this.imgListButton.Images.SetKeyName(0, "RefEditButton.bmp");
            this.imgListButton.Images.SetKeyName(1, "RefEditButtonV11.bmp");
            // 
            // RefEditControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.Controls.Add(this._Button);
            this.Controls.Add(this._Text);
            this.Name = "RefEditControl";
            this.Size = new System.Drawing.Size(172, 20);
            this.SizeChanged += new System.EventHandler(this.RefEditControl_Resize);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.ComponentModel.IContainer components;
        private RefEditControl.RefEditTextBox _Text;
        private System.Windows.Forms.Button _Button;
        private System.Windows.Forms.ImageList imgListButton;
    }
	/// <summary>
	/// COM-visible wrapper that holds its control, forwards message calls to the control's
	/// WkbMsgHandler and exposes the control's window handle.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class WndMsgInterface
	{
		private RefEditControl _parent;
		public WndMsgInterface(RefEditControl parent)
		{
			_parent = parent;
		}
		public int WkbMsgHandler(int nMsg, int wParam, int lParam)
		{
			return _parent.WkbMsgHandler(nMsg, wParam, lParam);
		}
		public object Handle
		{
			get
            {
                // The handle is returned as a 64-bit integer boxed as object.
                return _parent.Handle.ToInt64();
			}
		}
	}
}
