/*
 * The combo box of the in-cell list editor. Items are the given values shown through the cell
 * formatter; the start value is selected when it is one of them, otherwise its display text is
 * put in the text part. EditObject is the chosen item, or the typed text converted by the
 * formatter when no item is chosen.
 */
using System.Collections;
using System.Windows.Forms;

namespace BrireVel.Internal
{
	public class ComboBoxEx : ComboBox
	{
		private CellFormatterBase m_Formatter;
		private ArrayList m_arrValues;

		public ComboBoxEx(CellFormatterBase formatter, object value, ArrayList arrValues)
		{
			m_Formatter = formatter;
			m_arrValues = (arrValues != null) ? arrValues : new ArrayList();
			foreach (object o in m_arrValues)
				Items.Add(m_Formatter.DisplayString(o));
			int nIndex = m_arrValues.IndexOf(value);
			if (nIndex >= 0)
				SelectedIndex = nIndex;
			else
				Text = m_Formatter.DisplayString(value);
		}

		/// <summary>
		/// True allows only a choice from the list; the text part cannot be typed into.
		/// </summary>
		public bool ReadOnlyTextBox
		{
			get { return DropDownStyle == ComboBoxStyle.DropDownList; }
			set
			{
				// Switching style drops the text part, so the choice is carried over.
				int nIndex = SelectedIndex;
				DropDownStyle = value ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
				SelectedIndex = nIndex;
			}
		}

		public void SelectAllDisplayText()
		{
			if (DropDownStyle != ComboBoxStyle.DropDownList)
				SelectAll();
		}

		public object EditObject
		{
			get
			{
				if (SelectedIndex >= 0)
					return m_arrValues[SelectedIndex];
				return m_Formatter.ExternalToInternal(Text);
			}
		}
	}
}
