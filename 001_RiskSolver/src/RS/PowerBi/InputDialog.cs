/*
 * Shows a modal form that collects a model name and a target Power BI instance, then exports the
 * model. The constructor builds the controls, fills the instance list once from PowerBiLocator,
 * and defers the textbox hint until a window handle exists. Pressing OK validates both inputs and
 * shows every error at once through the ErrorProvider. Only when both pass does it insert the name
 * into the model JSON, run the export and close with DialogResult.OK; Cancel closes without
 * exporting.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using RiskSolver.Utils;

namespace RS.PowerBi
{
    public class InputDialog : Form
    {
        /// <summary>
        /// Win32 edit-control message that sets the grey hint shown while the box is empty; the
        /// wParam of 1 sent below keeps the hint visible even while the box has focus.
        /// </summary>
        private const int EM_SETCUEBANNER = 0x1501;

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, string lParam);

        /// <summary>
        /// The message needs a native handle, so before one exists the send is deferred to
        /// HandleCreated; otherwise it would go to a window that does not exist yet.
        /// </summary>
        private static void SetCueBanner(TextBox textBox, string hint)
        {
            if (textBox.IsHandleCreated)
            {
                SendMessage(textBox.Handle, EM_SETCUEBANNER, 1, hint);
            }
            else
            {
                textBox.HandleCreated += (s, e) => SendMessage(textBox.Handle, EM_SETCUEBANNER, 1, hint);
            }
        }

        /// <summary>
        /// JSON text of the model, parsed only when OK passes validation; the user name and id are
        /// passed unchanged to the export call.
        /// </summary>
        private string _modelText;
        private string _userName;
        private string _userId;

        /// <summary>
        /// Set only after validation succeeds, so callers should read it, and SelectedPbiInstance,
        /// only when ShowDialog returns OK.
        /// </summary>
        public string ModelName { get; private set; }
        public PowerBiInstance SelectedPbiInstance { get; private set; }


        private readonly TextBox _txtName;
        private readonly ComboBox _cmbItems;
        private readonly Button _btnOk;
        private readonly Button _btnCancel;
        private readonly ErrorProvider _errorProvider;

        public InputDialog(string modelText, string userName, string userId, string modelName)
        {
            var pbiInstanceName = "PowerBI Instance:";
            var titleText = "Export Model to Power BI";

            // Clean configuration
            this.Text = titleText;
            this.FormBorderStyle = FormBorderStyle.Sizable;
            // The window opens at its minimum size and can only be enlarged.
            this.MinimumSize = new System.Drawing.Size(440, 235);
            this.Size = MinimumSize;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
            _modelText = modelText;
            _userName = userName;
            _userId = userId;

            // Error provider
            _errorProvider = new ErrorProvider(this) { BlinkStyle = ErrorBlinkStyle.NeverBlink };

            // Labels
            var lblName = new Label
            {
                Text = "Model Name:",
                AutoSize = true,
                Margin = new Padding(0, 4, 8, 0),
                TextAlign = System.Drawing.ContentAlignment.BottomLeft
            };

            // TextBox
            _txtName = new TextBox
            {
                MaxLength = 100,
                Dock = DockStyle.Fill,
                Text = modelName
            };


            var lblDropdown = new Label
            {
                Text = pbiInstanceName,
                AutoSize = true,
                Margin = new Padding(0, 4, 8, 0),
                TextAlign = System.Drawing.ContentAlignment.BottomLeft
            };
            _cmbItems = new ComboBox
            {
                DropDownStyle = ComboBoxStyle.DropDownList,
                Dock = DockStyle.Fill
            };

            // Instances are listed once, here; one started while the dialog is open does not
            // appear. With none running the list is empty and OK fails with the select-an-instance
            // error.
            var results = PowerBiLocator.GetRunningInstances();
            PopulateDropDown2(results);

            // Buttons
            _btnOk = new Button
            {
                Text = "OK",
                Dock = DockStyle.Fill,
                Margin = new Padding(0, 0, 4, 0)
            };
            _btnOk.Click += BtnOk_Click;

            _btnCancel = new Button
            {
                Text = "Cancel",
                Dock = DockStyle.Fill,
                Margin = new Padding(4, 0, 0, 0)
            };
            _btnCancel.Click += BtnCancel_Click;

            // Enter triggers the OK handler, including its validation, and Escape triggers Cancel.
            this.AcceptButton = _btnOk;
            this.CancelButton = _btnCancel;


            // Main layout with two rows:
            // Row0: input fields (two rows)
            // Row1: buttons
            var mainPanel = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 2,
                RowCount = 2,
                Padding = new Padding(0),
                Margin = new Padding(0)
            };
            // The label column sizes to the wider label and the input column takes the remaining
            // width.
            mainPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            mainPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            // The name row and the instance row split the main area's height equally.
            mainPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
            mainPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 50));



            // Row 0: Model Name
            mainPanel.Controls.Add(lblName, 0, 0);
            mainPanel.Controls.Add(_txtName, 1, 0);

            // Row 1: PowerBI
            mainPanel.Controls.Add(lblDropdown, 0, 1);
            mainPanel.Controls.Add(_cmbItems, 1, 1);

            // Buttons panel – align right, with minimum size
            var buttonsPanel = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 3,
                RowCount = 1,
                Padding = new Padding(0),
                Margin = new Padding(0)
            };
            // The spacer column absorbs all spare width, pushing the two auto-sized button columns
            // to the right edge.
            buttonsPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            buttonsPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            buttonsPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            buttonsPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100));

            // Ensure minimum size for buttons
            _btnOk.MinimumSize = new System.Drawing.Size(80, 26);
            _btnCancel.MinimumSize = new System.Drawing.Size(80, 26);

            // Dock is reset so Fill no longer stretches the buttons over their cells; the minimum
            // size and right anchor set here then govern their size and position.
            _btnOk.Dock = DockStyle.None;
            _btnCancel.Dock = DockStyle.None;

            // Mark anchors so they hug the right edge
            _btnOk.Anchor = AnchorStyles.Right;
            _btnCancel.Anchor = AnchorStyles.Right;      

            buttonsPanel.Controls.Add(new Panel(), 0, 0); // Empty spacer to maintain layout
            buttonsPanel.Controls.Add(_btnOk, 1, 0);
            buttonsPanel.Controls.Add(_btnCancel, 2, 0);

            // Root container: vertical layout with generous padding
            var root = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 1,
                RowCount = 3,
                Padding = new Padding(12),
            };
            root.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            // The main area gets whatever height is left after the fixed 13-pixel separator row
            // and 38-pixel button row.
            root.RowStyles.Add(new RowStyle(SizeType.Percent, 100)); // main
            root.RowStyles.Add(new RowStyle(SizeType.Absolute, 13)); // separator row
            root.RowStyles.Add(new RowStyle(SizeType.Absolute, 38)); // buttons row

            // Subtle separator above buttons
            var seper = new Panel
            {
                Dock = DockStyle.Bottom,
                Height = 1,
                BackColor = System.Drawing.Color.FromArgb(220, 220, 220)
            };


            root.Controls.Add(mainPanel, 0, 0);
            // The separator is docked to the bottom of its 13-pixel row, so its 1-pixel line sits
            // just above the buttons.
            root.Controls.Add(seper, 0, 1);
            root.Controls.Add(buttonsPanel, 0, 2);

            this.Controls.Add(root);

            // Set cue banner text for model name textbox after window handle is created
            this.Load += (s, e) =>
            {
                // Called on Load, when the handle normally exists already; SetCueBanner still
                // handles the case where it does not.
                SetCueBanner(_txtName, "Enter model name...");
            };
        }

        /// <summary>
        /// Binding looks up a property named exactly displayName on each item, for both text and
        /// value, so SelectedValue is the display name string.
        /// </summary>
        public void PopulateDropDown(IEnumerable<PowerBiInstanceInfo> items)
        {
            _cmbItems.DataSource = items;
            _cmbItems.DisplayMember = "displayName";
            _cmbItems.ValueMember = "displayName";
        }
        /// <summary>
        /// Same binding as PopulateDropDown, for PowerBiInstance items; the constructor uses this
        /// one, and BtnOk_Click casts SelectedItem back to PowerBiInstance.
        /// </summary>
        public void PopulateDropDown2(IEnumerable<PowerBiInstance> items)
        {
            _cmbItems.DataSource = items;
            _cmbItems.DisplayMember = "displayName";
            _cmbItems.ValueMember = "displayName";
        }
       
        private void BtnOk_Click(object sender, EventArgs e)
        {
            // Removes icons left by an earlier failed attempt; every check then runs before
            // returning, so all current errors appear together.
            _errorProvider.Clear();

            bool ready = true;

            if (string.IsNullOrWhiteSpace(_txtName.Text))
            {
                _errorProvider.SetIconAlignment(_txtName, ErrorIconAlignment.MiddleLeft);
                _errorProvider.SetError(_txtName, $"Please enter a model name.");
                ready = false;
            }
            else
            {
                // One or more letters, digits, whitespace or $ - _ , + ' ( ). For example "Q3 Risk
                // (v2)" passes, while "Risk/Model" fails because of the slash. MaxLength already
                // caps input at 100 characters.
                var allowedPattern = "^[A-Za-z0-9$\\-_,+'()\\s]+$";
                if (!Regex.IsMatch(_txtName.Text, allowedPattern))
                {
                    _errorProvider.SetIconAlignment(_txtName, ErrorIconAlignment.MiddleLeft);
                    // & is not an allowed character, so names containing it reach this branch;
                    // each & is doubled before the name is echoed in the message.
                    _errorProvider.SetError(_txtName, string.Format(RSInterface.Errors.INVALID_MODEL_NAME, _txtName.Text.Replace("&", "&&")));
                    ready = false;
                }
            }
            // SelectedIndex stays -1 when the bound list is empty or nothing is chosen.
            if (_cmbItems.SelectedIndex < 0)
            {
                _errorProvider.SetIconAlignment(_cmbItems, ErrorIconAlignment.MiddleLeft);
                _errorProvider.SetError(_cmbItems, "Please select a PowerBI instance." +
                                                    "If no instances are listed, please launch PowerBI and try again.");
                ready = false;
            }

            if (ready == false)
            {
                // Returning without setting DialogResult leaves the dialog open for correction.
                return;
            }        


            // Validation ran on the untrimmed text; whitespace-only input was already rejected, so
            // the trimmed name is never empty.
            ModelName = _txtName.Text.Trim();
            if (_cmbItems.SelectedItem != null)
            {
                var selectedPbiInstanceJson = $"{_cmbItems.SelectedItem.ToString()}";
            }
            // With a DataSource bound, SelectedItem is the bound PowerBiInstance object itself,
            // and the index check above guarantees a selection exists.
            SelectedPbiInstance = (PowerBiInstance)_cmbItems.SelectedItem;
            // Throws if the text is not a JSON object, before any export is attempted or a
            // DialogResult is set.
            var modelObject = Newtonsoft.Json.Linq.JObject.Parse(_modelText);
            // Adds or replaces the modelName property, so the exported JSON carries the validated,
            // trimmed name whatever the original text held.
            modelObject["modelName"] = ModelName;


            // The export runs here, before the dialog closes, so a caller that receives OK gets it
            // only after this call has returned.
            RiskSolver.Utils.PowerBi.ExportRasonModelToPowerBi(_userName, _userId, ModelName, modelObject, SelectedPbiInstance);
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The ErrorProvider is disposed explicitly along with the form.
                _errorProvider.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
