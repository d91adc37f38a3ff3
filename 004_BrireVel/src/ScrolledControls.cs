/*
 * Standard Windows Forms controls made placeable inside a header scroller by adding the
 * IHeaderScrolled members. Each keeps RealLocation as plain storage for its owner to set and read,
 * and reports its real size as its current Size, so its full extent is always exactly its bounds
 * on screen. None of the classes change the behaviour of the control they extend; they differ only
 * in the base class.
 */
using System.Drawing;
using System.Windows.Forms;

namespace BrireVel
{
	/// <summary>
	/// Summary description for ScrolledControls.
	/// </summary>

    public class ScrolledLabel : Label, IHeaderScrolled
    {
        /// <summary>
        /// Starts at (0,0); nothing in the class reads it, so the value matters only to whoever
        /// sets and reads RealLocation.
        /// </summary>
        private Point realLocation;

        public Point RealLocation
        {
            get { return realLocation; }
            set { realLocation = value; }
        }
        /// <summary>
        /// Content larger than the label is not counted; the reported extent is just the control's
        /// bounds.
        /// </summary>
        public Size GetRealSize()
        {
            return Size;
        }

        public ScrolledLabel(): base()
        { }
    }


    /// <summary>
    /// Same RealLocation storage and Size-based extent as ScrolledLabel, on a Button.
    /// </summary>
    public class ScrolledButton : Button, IHeaderScrolled
    {
        private Point realLocation;

        public Point RealLocation
        {
            get { return realLocation; }
            set { realLocation = value; }
        }
        public Size GetRealSize()
        {
            return Size;
        }

        public ScrolledButton(): base()
        { }
    }


    /// <summary>
    /// CheckBox version; GetRealSize follows the control's Size, so resizing it changes the
    /// reported extent at once.
    /// </summary>
    public class ScrolledCheckBox : CheckBox, IHeaderScrolled
    {
        private Point realLocation;

        public Point RealLocation
        {
            get { return realLocation; }
            set { realLocation = value; }
        }
        public Size GetRealSize()
        {
            return Size;
        }

        public ScrolledCheckBox(): base()
        { }
    }


    /// <summary>
    /// Items that scroll inside the list's own scrollbar are not part of GetRealSize; only the
    /// outer bounds are.
    /// </summary>
    public class ScrolledCheckedListBox : CheckedListBox, IHeaderScrolled
    {
        private Point realLocation;

        public Point RealLocation
        {
            get { return realLocation; }
            set { realLocation = value; }
        }
        public Size GetRealSize()
        {
            return Size;
        }

        public ScrolledCheckedListBox(): base()
        { }
    }


    /// <summary>
    /// ListView version; whatever scrolls inside the view stays within its bounds, which is all
    /// GetRealSize reports.
    /// </summary>
    public class ScrolledListView : ListView, IHeaderScrolled
    {
        private Point realLocation;

        public Point RealLocation
        {
            get { return realLocation; }
            set { realLocation = value; }
        }
        public Size GetRealSize()
        {
            return Size;
        }

        public ScrolledListView(): base()
        {
            
        }
    }


    /// <summary>
    /// TreeView version; expanding nodes does not change GetRealSize unless the control itself is
    /// resized.
    /// </summary>
    public class ScrolledTreeView : TreeView, IHeaderScrolled
    {
        private Point realLocation;

        public Point RealLocation
        {
            get { return realLocation; }
            set { realLocation = value; }
        }
        public Size GetRealSize()
        {
            return Size;
        }

        public ScrolledTreeView(): base()
        { }
    }


    /// <summary>
    /// TabControl version; controls on its pages are covered only through the tab control's own
    /// Size.
    /// </summary>
    public class ScrolledTabControl : TabControl, IHeaderScrolled
    {
        private Point realLocation;

        public Point RealLocation
        {
            get { return realLocation; }
            set { realLocation = value; }
        }
        public Size GetRealSize()
        {
            return Size;
        }

        public ScrolledTabControl(): base()
        {
        }
    }


    /// <summary>
    /// PictureBox version; the image enters GetRealSize only through the box's Size.
    /// </summary>
    public class ScrolledPictureBox : PictureBox, IHeaderScrolled
    {
        private Point realLocation;

        public Point RealLocation
        {
            get { return realLocation; }
            set { realLocation = value; }
        }
        public Size GetRealSize()
        {
            return Size;
        }

        public ScrolledPictureBox(): base()
        { }
    }


    /// <summary>
    /// MonthCalendar version with the same storage and extent.
    /// </summary>
    public class ScrolledMonthCalendar : MonthCalendar, IHeaderScrolled
    {
        private Point realLocation;

        public Point RealLocation
        {
            get { return realLocation; }
            set { realLocation = value; }
        }
        public Size GetRealSize()
        {
            return Size;
        }
 
        public ScrolledMonthCalendar(): base()
        { }
    }


    /// <summary>
    /// HScrollBar version; its Value is not tied to RealLocation in this class.
    /// </summary>
    public class ScrolledHScrollBar : HScrollBar, IHeaderScrolled
    {
        private Point realLocation;

        public Point RealLocation
        {
            get { return realLocation; }
            set { realLocation = value; }
        }
        public Size GetRealSize()
        {
            return Size;
        }

        public ScrolledHScrollBar(): base()
        { }
    }


    /// <summary>
    /// VScrollBar counterpart of ScrolledHScrollBar.
    /// </summary>
    public class ScrolledVScrollBar : VScrollBar, IHeaderScrolled
    {
        private Point realLocation;

        public Point RealLocation
        {
            get { return realLocation; }
            set { realLocation = value; }
        }
        public Size GetRealSize()
        {
            return Size;
        }

        public ScrolledVScrollBar(): base()
        { }
    }


    /// <summary>
    /// NumericUpDown version; GetRealSize returns the whole control, text area and spin buttons
    /// together.
    /// </summary>
    public class ScrolledNumericUpDown : NumericUpDown, IHeaderScrolled
    {
        private Point realLocation;

        public Point RealLocation
        {
            get { return realLocation; }
            set { realLocation = value; }
        }
        public Size GetRealSize()
        {
            return Size;
        }

        public ScrolledNumericUpDown(): base()
        { }
    }


    /// <summary>
    /// TrackBar version with the same storage and extent.
    /// </summary>
    public class ScrolledTrackBar : TrackBar, IHeaderScrolled
    {
        private Point realLocation;

        public Point RealLocation
        {
            get { return realLocation; }
            set { realLocation = value; }
        }
        public Size GetRealSize()
        {
            return Size;
        }

        public ScrolledTrackBar(): base()
        { }
    }


    public class ScrolledProgressBar : ProgressBar, IHeaderScrolled
    {
        private Point realLocation;

        public Point RealLocation
        {
            get { return realLocation; }
            set { realLocation = value; }
        }
        public Size GetRealSize()
        {
            return Size;
        }

        public ScrolledProgressBar(): base()
        { }
    }


    /// <summary>
    /// ComboBox version; GetRealSize returns the control's Size.
    /// </summary>
    public class ScrolledComboBox : ComboBox, IHeaderScrolled
    {
        private Point realLocation;

        public Point RealLocation
        {
            get { return realLocation; }
            set { realLocation = value; }
        }
        public Size GetRealSize()
        {
            return Size;
        }

        public ScrolledComboBox(): base()
        { }
    }


    /// <summary>
    /// GroupBox version; as with ScrolledTabControl, its children are covered only by its own
    /// bounds.
    /// </summary>
    public class ScrolledGroupBox : GroupBox, IHeaderScrolled
    {
        private Point realLocation;

        public Point RealLocation
        {
            get { return realLocation; }
            set { realLocation = value; }
        }
        public Size GetRealSize()
        {
            return Size;
        }

        public ScrolledGroupBox(): base()
        { }
    }


    /// <summary>
    /// ListBox version; as with ScrolledCheckedListBox, scrolled items are not counted.
    /// </summary>
    public class ScrolledListBox : ListBox, IHeaderScrolled
    {
        private Point realLocation;

        public Point RealLocation
        {
            get { return realLocation; }
            set { realLocation = value; }
        }
        public Size GetRealSize()
        {
            return Size;
        }

        public ScrolledListBox(): base()
        { }
    }


    /// <summary>
    /// TextBox version; text longer than the box is not reflected in GetRealSize.
    /// </summary>
    public class ScrolledTextBox : TextBox, IHeaderScrolled
    {
        private Point realLocation;

        public Point RealLocation
        {
            get { return realLocation; }
            set { realLocation = value; }
        }
        public Size GetRealSize()
        {
            return Size;
        }

        public ScrolledTextBox(): base()
        { }
    }


    /// <summary>
    /// RadioButton version with the same storage and extent.
    /// </summary>
    public class ScrolledRadioButton : RadioButton, IHeaderScrolled
    {
        private Point realLocation;

        public Point RealLocation
        {
            get { return realLocation; }
            set { realLocation = value; }
        }
        public Size GetRealSize()
        {
            return Size;
        }

        public ScrolledRadioButton(): base()
        { }
    }
}
