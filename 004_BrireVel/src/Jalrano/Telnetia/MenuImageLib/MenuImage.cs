/*
 * Draws menu items with an icon taken from a shared image list. SetMenuImage makes an item owner
 * drawn and records its image index as text, "-1" meaning no icon. Each item is measured and drawn
 * with an icon column on the left, its text, and a line for "-" separators. The Simple style draws
 * on the plain menu colour; the other styles paint the icon column in the control colour and
 * frame the highlighted item.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Jalrano.Telnetia.MenuImageLib
{
	public class MenuImage : Component
	{
		private const int IconColumnWidth = 22;
		private ImageList m_ImageList;
		/// <summary>
		/// Per item: its image index and the style it is drawn in.
		/// </summary>
		private Hashtable m_hashItems = new Hashtable();

		private class ItemInfo
		{
			public int nImageIndex;
			public MenuType nType;
		}

		public MenuImage(IContainer container)
		{
			if (container != null)
				container.Add(this);
		}

		public ImageList ImageList
		{
			get { return m_ImageList; }
			set { m_ImageList = value; }
		}

		public void SetMenuImage(MenuType nType, MenuItem item, string strImageIndex)
		{
			ItemInfo info = new ItemInfo();
			info.nType = nType;
			if (!int.TryParse(strImageIndex, out info.nImageIndex))
				info.nImageIndex = -1;
			if (!m_hashItems.ContainsKey(item))
			{
				item.OwnerDraw = true;
				item.MeasureItem += new MeasureItemEventHandler(Item_MeasureItem);
				item.DrawItem += new DrawItemEventHandler(Item_DrawItem);
				item.Disposed += new EventHandler(Item_Disposed);
			}
			m_hashItems[item] = info;
		}

		private void Item_Disposed(object sender, EventArgs e)
		{
			m_hashItems.Remove(sender);
		}

		private void Item_MeasureItem(object sender, MeasureItemEventArgs e)
		{
			MenuItem item = (MenuItem)sender;
			if (item.Text == "-")
			{
				e.ItemHeight = 5;
				e.ItemWidth = IconColumnWidth;
				return;
			}
			SizeF size = e.Graphics.MeasureString(item.Text, SystemInformation.MenuFont);
			e.ItemWidth = IconColumnWidth + (int)size.Width + 8;
			e.ItemHeight = Math.Max(IconColumnWidth, (int)size.Height + 4);
		}

		private void Item_DrawItem(object sender, DrawItemEventArgs e)
		{
			MenuItem item = (MenuItem)sender;
			ItemInfo info = (ItemInfo)m_hashItems[item];
			MenuType nType = (info != null) ? info.nType : MenuType.Simple;
			Rectangle rc = e.Bounds;
			bool bSelected = (e.State & DrawItemState.Selected) != 0 && item.Enabled;

			using (Brush brBack = new SolidBrush(bSelected && nType == MenuType.Simple ? SystemColors.Highlight : SystemColors.Menu))
				e.Graphics.FillRectangle(brBack, rc);
			if (nType != MenuType.Simple)
			{
				using (Brush brIcon = new SolidBrush(SystemColors.Control))
					e.Graphics.FillRectangle(brIcon, rc.Left, rc.Top, IconColumnWidth, rc.Height);
				if (bSelected)
				{
					using (Pen pen = new Pen(SystemColors.Highlight))
						e.Graphics.DrawRectangle(pen, rc.Left, rc.Top, rc.Width - 1, rc.Height - 1);
				}
			}

			if (item.Text == "-")
			{
				int y = rc.Top + rc.Height / 2;
				e.Graphics.DrawLine(SystemPens.ControlDark, rc.Left + IconColumnWidth + 2, y, rc.Right - 2, y);
				return;
			}

			if (info != null && m_ImageList != null && info.nImageIndex >= 0 && info.nImageIndex < m_ImageList.Images.Count)
			{
				Image img = m_ImageList.Images[info.nImageIndex];
				e.Graphics.DrawImage(img, rc.Left + (IconColumnWidth - img.Width) / 2, rc.Top + (rc.Height - img.Height) / 2);
			}

			Color crText = !item.Enabled ? SystemColors.GrayText :
				(bSelected && nType == MenuType.Simple) ? SystemColors.HighlightText : SystemColors.MenuText;
			using (Brush brText = new SolidBrush(crText))
			using (StringFormat sf = new StringFormat())
			{
				sf.LineAlignment = StringAlignment.Center;
				sf.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
				Rectangle rcText = new Rectangle(rc.Left + IconColumnWidth + 4, rc.Top, rc.Width - IconColumnWidth - 4, rc.Height);
				e.Graphics.DrawString(item.Text, SystemInformation.MenuFont, brText, rcText, sf);
			}
		}
	}
}
