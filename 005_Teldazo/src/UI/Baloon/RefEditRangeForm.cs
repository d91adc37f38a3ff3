/*
 * Shows a balloon prompt over Excel and keeps it modal by pumping messages until a click, a key or
 * a close request ends selection, then returns the picked address. ShowModal hands a COM-visible
 * wrapper to ConfigRefEdit so that window messages reach WkbMsgHandler. On each left-button press,
 * the handler rebuilds the output text from the live Excel selection. FixAddress then reduces that
 * selection to a single cell, the first area or all areas, and can strip the "$" signs. The fields
 * shared between these methods are the loop flag, the cancel flag and the output text.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Excel = Microsoft.Office.Interop.Excel;
using Teldazo.UI;

namespace Teldazo.UI.Baloon
{
    public class RefEditRangeForm : BalloonHelp
    {
        /// <summary>
        /// Standard Win32 mouse message values compared against the nMsg that WkbMsgHandler
        /// receives.
        /// </summary>
        private const int WM_MOUSEMOVE = 0x0200;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_LBUTTONUP = 0x0202;

        /// <summary>
        /// Keeps the DoEvents loop in ShowModal running; a button-up message, a mouse key-up or a
        /// close request clears it.
        /// </summary>
        private bool _bInSelectRange;
        private Teldazo.UI.RefStyle _nSelStyle;
        private Excel.Worksheet _wksActive;
        /// <summary>
        /// When set, ShowModal returns an empty string instead of the collected address.
        /// </summary>
        private bool _bCancel;
        /// <summary>
        /// Output built by FixAddress on each button press; in multi-area mode, text already here
        /// that ends in the list separator is merged into the next pick.
        /// </summary>
        private string _strOutText = "";

        public RefEditRangeForm() : base()
        {
            InitializeComponent();
        }

        public string CaptionText
        {
            get { return label.Text; }
            set { label.Text = value; }
        }

        public System.Drawing.Size TextSize
        {
            get { return label.Size; }
            // The form is sized to the label plus the label's offset on each side, so a 200x30
            // size with the label at (1,5) gives a 202x40 form.
            set
            {
                Size = new Size(value.Width + 2 * label.Location.X, value.Height + 2 * label.Location.Y);
                label.Size = value;
            }
        }

        public Teldazo.UI.RefStyle RefStyle
        {
            get { return _nSelStyle; }
            set { _nSelStyle = value; }
        }

        /// <summary>
        /// The empty caption and the (-1,-1) size leave the designer caption and size unchanged.
        /// </summary>
        public string ShowModal()
        {
            return ShowModal("", new Size(-1, -1));
        }

        public string ShowModal(string strCaption, Size size)
        {
            // The sheet that is active when the prompt opens is later passed to GetRangeName for
            // every address built.
            _wksActive = (Microsoft.Office.Interop.Excel.Worksheet)Teldazo.Controls.Globals.Current.Application.ActiveSheet;
            this._bInSelectRange = true;

            if (!String.IsNullOrEmpty(strCaption))
            {
                CaptionText = strCaption;
            }

            if (size.Width >= 0 && size.Height >= 0)
            {
                TextSize = size;
            }

            // Show is non-modal, so the method blocks in the loop below instead of the form's own
            // modal loop.
            Show();
            Teldazo.Controls.Globals.Current.FocusExcel();

            RefEditRangeForm_WndMsgInterface msgHook = new RefEditRangeForm_WndMsgInterface(this);

            Teldazo.Controls.Globals.Current.ConfigRefEdit(msgHook);

            // Any exception while pumping messages is treated as a cancel, and the finally block
            // always calls ClearRefEdit to detach the hook set up by ConfigRefEdit.
            try
            {
                while (_bInSelectRange)
                {
                    Application.DoEvents();
                }
            }
            catch { _bCancel = true; }
            finally
            {
                Teldazo.Controls.Globals.Current.ClearRefEdit();
            }

            return _bCancel ? "" : _strOutText;
        }

        protected override void OnRequestClose(bool bKeyClicked)
        {
            // bKeyClicked set means the prompt was closed by a key, and the result becomes an
            // empty string; otherwise the current output text is kept.
            base.OnRequestClose(bKeyClicked);
            this._bInSelectRange = false;
            _bCancel = bKeyClicked;
        }


        protected override void OnMouseKeyUp(EventArgs e)
        {
            base.OnMouseKeyUp(e);
            this._bInSelectRange = false;
        }

        /// <summary>
        /// Runs for each hooked window message and always returns the DefaultWinProc result. Only a
        /// left-button press changes the output text, and a left-button release ends the prompt.
        /// </summary>
        internal int WkbMsgHandler(int nMsg, int wParam, int lParam)
        {
            switch (nMsg)
            {
                case WM_LBUTTONDOWN:
                    {
                        Excel.Range rExtraRange = null;

                        // The style must equal refMultiAreasSel exactly here, not merely include
                        // it. For example, with "," as separator and output "$A$1:$B$2,", the
                        // range "$A$1:$B$2" is parsed and later unioned with the new pick.
                        if (_nSelStyle == Teldazo.UI.RefStyle.refMultiAreasSel)
                        {
                            string strDelimiter = Teldazo.Controls.Globals.Current.Application.get_International(Excel.XlApplicationInternational.xlListSeparator);
                            string sTemp = _strOutText.Trim();

                            if (sTemp.Length > strDelimiter.Length && sTemp.Substring(sTemp.Length - strDelimiter.Length) == strDelimiter)
                            {
                                sTemp = sTemp.Substring(0, sTemp.Length - strDelimiter.Length);

                                try { rExtraRange = Teldazo.Controls.Globals.Current.Application.Range[sTemp]; }
                                catch (Exception) { }
                            }
                        }

                        string sCurAddress = "";
                        try
                        {
                            // For styles other than multi-area and single-cell, the first area of
                            // the current selection is recorded before DefaultWinProc runs, and
                            // the loop below compares the selection read after that call against
                            // it.
                            if (_nSelStyle != Teldazo.UI.RefStyle.refMultiAreasSel && _nSelStyle != Teldazo.UI.RefStyle.refSingleCellSel && Teldazo.Controls.Globals.Current.Application.Selection != null)
                            {
                                sCurAddress = ((Excel.Range)Teldazo.Controls.Globals.Current.Application.Selection).Areas[1].Address[true, true, Excel.XlReferenceStyle.xlA1, true];
                            }
                        }
                        catch
                        {
                        }

                        int nWinProc = Teldazo.Controls.Globals.Current.DefaultWinProc();

                        bool bFindSelectRange = true;
                        // Runs at most twice. If the selection has several areas, the first area
                        // that differs from the recorded one is selected, so only one area
                        // remains. If that throws, the recorded address is reselected once, and
                        // bFindSelectRange stops the retry from repeating.
                        while (true)
                        {
                            try
                            {
                                if (sCurAddress != "" && bFindSelectRange)
                                {
                                    Excel.Range rSelection = (Excel.Range)Teldazo.Controls.Globals.Current.Application.Selection;
                                    if (rSelection.Areas.Count > 1)
                                    {
                                        for (int i = 1; i <= rSelection.Areas.Count; ++i)
                                        {
                                            Excel.Range rArea = rSelection.Areas[i];
                                            if (rArea.Address[true, true, Excel.XlReferenceStyle.xlA1, true] != sCurAddress)
                                            {
                                                rArea.Select();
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
                                    if (sCurAddress != "")
                                    {
                                        bFindSelectRange = false;
                                        Teldazo.Controls.Globals.Current.Application.Range[sCurAddress].Select();
                                        continue;
                                    }
                                }
                                catch
                                {
                                }
                            }
                            break;
                        }


                        Excel.Range rOut = null;

                        //set the output variable.
                        try
                        {
                            Excel.Range rSelect;
                            // Single-cell style reads the active cell rather than the selection,
                            // so a dragged block still yields one cell.
                            if (_nSelStyle != Teldazo.UI.RefStyle.refSingleCellSel)
                            {
                                rSelect = (Excel.Range)Teldazo.Controls.Globals.Current.Application.Selection;
                            }
                            else
                            {
                                rSelect = Teldazo.Controls.Globals.Current.Application.ActiveCell;
                            }

                            rOut = rSelect;
                        }
                        catch { }

                        if (rOut != null)
                        {
                            try
                            {
                                // A merged selection is reduced to its first cell.
                                if (rOut.MergeCells == true)
                                {
                                    rOut = rOut[1];
                                }
                            }
                            catch (Exception) { }

                            Excel.Worksheet wksCurrent = (Excel.Worksheet)Teldazo.Controls.Globals.Current.Application.ActiveSheet;

                            if (rExtraRange != null)
                            {
                                rOut = Teldazo.Controls.Globals.Current.Application.Union(rOut, rExtraRange);
                            }
                            try
                            {
                                _strOutText = FixAddress(rOut);
                            }
                            catch
                            {
                            }
                        }
                        return nWinProc;
                    }
                case WM_MOUSEMOVE:
                    {
                        return Teldazo.Controls.Globals.Current.DefaultWinProc();
                    }
                case WM_LBUTTONUP:
                    {
                        if (this._bInSelectRange)
                        {
                            this._bInSelectRange = false;
                        }
                        return Teldazo.Controls.Globals.Current.DefaultWinProc();
                    }
                default:
                    return Teldazo.Controls.Globals.Current.DefaultWinProc();
            }
        }

        private string FixAddress(Excel.Range r)
        {
            string sAddress;
            // Checks run in order, so a style with both the single-cell and area flags is treated
            // as single-cell. Addresses are absolute A1 references that include the external
            // workbook and sheet part.
            if ((_nSelStyle & Teldazo.UI.RefStyle.refSingleCellSel) != 0)
            {
                sAddress = r.Cells[1, 1].Address[true, true, Excel.XlReferenceStyle.xlA1, true];
            }
            else if ((_nSelStyle & Teldazo.UI.RefStyle.refAreaSel) != 0)
            {
                sAddress = r.Areas[1].Address[true, true, Excel.XlReferenceStyle.xlA1, true];
            }
            else
            {
                sAddress = r.Address[true, true, Excel.XlReferenceStyle.xlA1, true];
            }

            string sAddr_wERR = Teldazo.Controls.Globals.Current.GetRangeName(sAddress, _wksActive);
            // Relative style removes every "$", so "$A$1:$B$2" becomes "A1:B2".
            if ((_nSelStyle & Teldazo.UI.RefStyle.refRelativeAddress) != 0)
            {
                sAddr_wERR = sAddr_wERR.Replace("$", "");
            }
            return sAddr_wERR;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label
            // 
            this.label.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(21)))), ((int)(((byte)(66)))), ((int)(((byte)(139)))));
            this.label.Location = new System.Drawing.Point(1, 5);
            this.label.Name = "label";
            this.label.Size = new System.Drawing.Size(116, 16);
            this.label.TabIndex = 3;
            this.label.Text = "Please select a range.";
            // 
            // RefEditRangeForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
            this.ClientSize = new System.Drawing.Size(120, 36);
            this.Controls.Add(this.label);
            this.Name = "RefEditRangeForm";
            this.Text = "RefEditRangeForm";
            this.ResumeLayout(false);

        }
        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label;
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    public class RefEditRangeForm_WndMsgInterface
    {
        /// <summary>
        /// The form that receives every forwarded message.
        /// </summary>
        private RefEditRangeForm _parent;

        public RefEditRangeForm_WndMsgInterface(RefEditRangeForm parent)
        {
            _parent = parent;
        }

        public int WkbMsgHandler(int nMsg, int wParam, int lParam)
        {
            return _parent.WkbMsgHandler(nMsg, wParam, lParam);
        }

        public object Handle
        {
            // Exposes the form's window handle as a boxed 64-bit integer.
            get { return _parent.Handle.ToInt64(); }
        }
    }
}
