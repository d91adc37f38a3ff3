/*
 * An in-cell editor control made of a text box and a small button at its right. LoadCell shows a
 * start value, or else the cell's value, through the cell formatter; EditObject converts the text
 * back through the same formatter. A click on the button is raised as ButtonClick.
 */
using System;
using System.Windows.Forms;

namespace BrireVel
{
	public class TextBoxButton : UserControl
	{
		private TextBox m_TextBox = new TextBox();
		private Button m_Button = new Button();
		private CellFormatterBase m_Formatter;

		public event EventHandler ButtonClick;

		public TextBoxButton()
		{
			m_Button.Text = "...";
			m_Button.Width = 20;
			m_Button.Dock = DockStyle.Right;
			m_Button.Click += new EventHandler(Button_Click);
			m_TextBox.Dock = DockStyle.Fill;
			Controls.Add(m_TextBox);
			Controls.Add(m_Button);
		}

		public void LoadCell(CellAbstract cell, object value)
		{
			m_Formatter = cell.CellFormatter;
			m_TextBox.Text = m_Formatter.DisplayString((value != null) ? value : cell.Value);
		}

		public object EditObject
		{
			get { return m_Formatter.ExternalToInternal(m_TextBox.Text); }
		}

		private void Button_Click(object sender, EventArgs e)
		{
			if (ButtonClick != null)
				ButtonClick(this, e);
		}
	}
}
