/*
 * Builds a fixed-size dialog of explanatory text, entirely in its constructor. A single top-down
 * panel holds a title, an intro paragraph, three sections and a row with the OK button. Paragraph
 * gives all body text the same wrap width and color. Section stacks a heading, a paragraph and a
 * link label that opens its address when clicked. The form autosizes around the panel, so its
 * height follows the amount of text.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace RasonExceltest
{
    /// <summary>
    /// Explains the three things the Deploy Model window is showing off: the Solver SDK,
    /// the RASON modeling language, and the VS Code extension that edits RASON models.
    /// </summary>
    public class HelpForm : Form
    {
        private static readonly Color clrAccent = Color.FromArgb(0x1f, 0x5f, 0xa8);
        private static readonly Color clrMuted = Color.FromArgb(0x5a, 0x65, 0x77);
        /// <summary>
        /// Width in pixels at which paragraphs wrap. The button row uses the same width, so OK
        /// lines up with the right edge of the text.
        /// </summary>
        private const int nTextWidth = 520;

        public HelpForm()
        {
            Text = "What is all this?";
            Font = new Font("Segoe UI", 9);
            BackColor = Color.White;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            // With GrowAndShrink the dialog takes exactly the size of its contents and the user
            // cannot resize it.
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            // WrapContents false keeps every control in one column; a tall column would otherwise
            // split into side-by-side columns.
            FlowLayoutPanel body = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.TopDown,
                WrapContents = false,
                AutoSize = true,
                Padding = new Padding(24, 20, 24, 8),
                Dock = DockStyle.Fill
            };

            body.Controls.Add(new Label
            {
                Text = "Solver SDK, RASON and VS Code",
                AutoSize = true,
                Font = new Font("Segoe UI Semibold", 13),
                Margin = new Padding(0, 0, 0, 6)
            });

            body.Controls.Add(Paragraph("Deploy Model takes the model you built in Excel and runs it somewhere "
              + "else. This window shows it running in Solver SDK, outside Excel. You don't need any of this "
              + "to keep using Analytic Solver in Excel."));

            Section(body, "What is Solver SDK?",
              "Bluepeak's toolkit for programmers. It runs the same optimization, simulation, data science and "
              + "decision tree engines as Analytic Solver, but from your own program (C#, C++, Java, Python "
              + "and others) instead of from Excel. That lets a model you built in Excel become part of a "
              + "desktop app, a web site or a server job. This window is such a program, and the C# code tab "
              + "shows the few lines that do the work.",
              "Solver SDK at bluepeak.example", "https://www.bluepeak.example");

            Section(body, "What is RASON?",
              "Bluepeak's modeling language. A RASON model is a text file in JSON format, with formulas much "
              + "like Excel's, that can describe an optimization or simulation model, a data science workflow "
              + "(data mining, forecasting, machine learning), a decision tree, or a mix of these. Analytic "
              + "Solver translates your workbook into RASON; Solver SDK and the RASON cloud service both run "
              + "it. The RASON model tab shows yours.",
              "rason.com", "https://rason.com");

            Section(body, "What is VS Code?",
              "Visual Studio Code, a widely used code editor from Microsoft. Bluepeak's RASON Desktop "
              + "extension for VS Code lets you edit a RASON model, solve it on your PC or in the RASON cloud, "
              + "and diagnose it. Open in VS Code on the RASON model tab offers to install the extension.",
              "RASON Desktop in the VS Code Marketplace",
              "https://marketplace.visualstudio.com/items?itemName=BravaRen.rason");

            Button btnClose = new Button
            {
                Text = "OK",
                DialogResult = DialogResult.OK,
                MinimumSize = new Size(90, 30),
                AutoSize = true,
                Anchor = AnchorStyles.Right
            };
            // RightToLeft flow places the first control at the right edge of this fixed-width row,
            // which is how OK ends up right-aligned under the text.
            FlowLayoutPanel bottom = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.RightToLeft,
                Size = new Size(nTextWidth, 36),
                Margin = new Padding(0, 16, 0, 12)
            };
            bottom.Controls.Add(btnClose);
            body.Controls.Add(bottom);

            // Pointing both AcceptButton and CancelButton at the one button lets Enter and Escape
            // both close the dialog with DialogResult.OK.
            AcceptButton = btnClose;
            CancelButton = btnClose;
            Controls.Add(body);
        }

        /// <summary>
        /// A MaximumSize with height 0 limits only the width, so AutoSize wraps long text onto more
        /// lines instead of widening the form.
        /// </summary>
        private static Label Paragraph(string strText)
        {
            return new Label
            {
                Text = strText,
                AutoSize = true,
                MaximumSize = new Size(nTextWidth, 0),
                ForeColor = clrMuted,
                Margin = new Padding(0, 0, 0, 4)
            };
        }

        /// <summary>
        /// One heading, what it is, and a link to where the full documentation lives.
        /// </summary>
        private static void Section(FlowLayoutPanel body, string strHeading, string strText,
            string strLink, string strUrl)
        {
            // The top margin of 14 sets each section apart from the text above it.
            body.Controls.Add(new Label
            {
                Text = strHeading,
                AutoSize = true,
                Font = new Font("Segoe UI Semibold", 10),
                Margin = new Padding(0, 14, 0, 4)
            });
            body.Controls.Add(Paragraph(strText));

            LinkLabel link = new LinkLabel
            {
                Text = strLink,
                AutoSize = true,
                LinkColor = clrAccent,
                Margin = new Padding(0, 2, 0, 0)
            };
            // The lambda captures strUrl, so each link opens its own address.
            link.LinkClicked += (sender, e) =>
            {
                // Process.Start with an address hands it to the shell's default handler; any
                // exception is dropped so a click never raises an error out of the event.
                try
                {
                    Process.Start(strUrl);   // the default browser
                }
                catch (Exception)
                {
                    // nothing to report if there is no browser to open
                }
            };
            body.Controls.Add(link);
        }
    }
}
