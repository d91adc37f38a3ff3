/*
 * Scrolls a set of child controls inside one window, keeping the native scrollbars in step with
 * the children's combined extent, and prints or previews that content across pages. Each
 * IHeaderScrolled child keeps a RealLocation in client coordinates that can go negative, separate
 * from its on-screen Location. A scroll is handled in a fixed order: ScrollPosition clamps the
 * request, updates the bars and calls DoScroll. DoScroll then shifts every RealLocation and
 * batches the window moves, re-fitting each LargeHeaderScrolled so its headers stay visible.
 * Layout passes run through RecalcLayout and are suppressed while m_bRecalcIgnore is set, so moves
 * made by the scroller itself never feed back into a new pass.
 */
namespace BrireVel {
    using System.ComponentModel;
    using System;
    using System.Drawing;
    using System.Collections;
    using System.Windows.Forms;
    using BrireVel.Printing;
    using System.Drawing.Printing;
    using OSApi;
    using System.Security.Permissions;
    using System.Security;

    /// <summary>
    /// Scrolls a set of child controls that keep their headers visible.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(true)]
    public class HeaderScroller : Control, IHeaderScroller {
        /// <summary>
        /// Collects the work of one scroll pass: the batched-move handle plus the areas that have
        /// to be repainted once the batch has been applied.
        /// </summary>
        private class DeferMoveDesc {
            /// <summary>
            /// Pairs a child with a strip in its own client coordinates that needs repainting after
            /// a resize done with redraw turned off.
            /// </summary>
            public class CtrlRectInval {
                public Control ctrl ;
                public Rectangle rcInval ;
                public CtrlRectInval( Control c, Rectangle rc ) {
                    ctrl = c;
                    rcInval = rc;
                }
            }
            /// <summary>
            /// Handle threaded through each DeferWindowPos call; zero when batching is turned off.
            /// </summary>
            public IntPtr hDeferMove = IntPtr.Zero;
            /// <summary>
            /// Union of container areas uncovered by children that shrank in place; empty until the
            /// first such child is seen.
            /// </summary>
            public Rectangle rcContainerInval = new Rectangle( 0, 0, 0, 0 );
            /// <summary>
            /// Holds DeferMoveDesc.CtrlRectInval entries, invalidated one by one after
            /// EndDeferWindowPos.
            /// </summary>
            public ArrayList arrCtrlInval = new ArrayList();
        }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// While true, child moves, resizes, additions and removals do not start RecalcLayout; it
        /// is set during scrolling, control re-fitting and disposal.
        /// </summary>
        protected bool m_bRecalcIgnore = false;

        public HeaderScroller() {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // Sets the initial bar visibility and ranges, even with no children yet.
            ResizeContainerAndScrollbars();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // Set first so that removing each child below does not start a layout pass on a
            // control being torn down.
            m_bRecalcIgnore = true;
            if (disposing) {
                // Always takes index 0, because each removal shifts the remaining children down
                // until the collection is empty.
                while (Controls.Count > 0) {
                    Control ctrl = Controls[0];
                    Controls.Remove(ctrl);
                    ctrl.Dispose();
                }

                if (components != null) {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

        #region Item management members

        /// <summary>
        /// Gets the container whose items are managed by the HeaderScroller.
        /// </summary>
        public Control ScrolledContainer {
            get {
                // The scroller is its own container, so ScrolledContainer and this are the same
                // control.
                return this;
            }
        }


        /// <summary>
        /// Exposes the HeaderScroller's Controls collection.
        /// </summary>
        public Control.ControlCollection ScrolledControls {
            get {
                return this.Controls;
            }
        }


        /// <summary>
        /// Determines whether recalculation of the layout is ignored.
        /// </summary>
        public bool RecalcIgnore {
            get {
                return this.m_bRecalcIgnore;
            }
            set {
                this.m_bRecalcIgnore = value;
            }
        }

        /// <summary>
        /// Computes the real size of the container from the real locations and sizes
        /// of the scrolled controls.
        /// </summary>
        public Size RealScrolledContainerSize() {
            // Finds the content extent as the largest right and bottom edge over all children. An
            // IHeaderScrolled child uses its RealLocation and real size, because its on-screen
            // bounds may be clipped. Any other child uses Right and Bottom shifted back by the
            // scroll position. Example: one child with RealLocation (10,20), real size 500x300 and
            // scroll (0,0) gives 510x320, which is returned as 509x319. The checked sums throw
            // OverflowException instead of wrapping.
            Size szContainer = new Size( 0, 0 );
            Size minBody = new Size( 0, 0 );
            foreach( Control ctrl in ScrolledContainer.Controls ) {
                // RealLocation is in client coordinates, so it is converted to absolute
                // coordinates before being added to the real size.
                if( ctrl is IHeaderScrolled ) {
                    Point ptAbsoluteLocation = ClientToAbsolute(
                        ( (IHeaderScrolled)ctrl ).RealLocation );
                    szContainer.Width = Math.Max( szContainer.Width,
                        checked( ptAbsoluteLocation.X + ( (IHeaderScrolled)ctrl ).GetRealSize().Width ) );
                    szContainer.Height = Math.Max( szContainer.Height,
                        checked( ptAbsoluteLocation.Y + ( (IHeaderScrolled)ctrl ).GetRealSize().Height ) );
                    if( minBody.Width == 0 ) {
                        minBody.Width = ptAbsoluteLocation.X;
                    } else {
                        minBody.Width = Math.Min( ptAbsoluteLocation.X, minBody.Width );
                    }
                    if( minBody.Height == 0 ) {
                        minBody.Height = ptAbsoluteLocation.Y;
                    } else {
                        minBody.Height = Math.Min( ptAbsoluteLocation.Y, minBody.Height );
                    }
                } else {
                    szContainer.Width = Math.Max( szContainer.Width,
                        checked( ctrl.Right + ScrollPosition.X ) );
                    szContainer.Height = Math.Max( szContainer.Height,
                        checked( ctrl.Bottom + ScrollPosition.Y ) );
                }
            }
            // One is taken off each dimension and the result is floored at zero, so a scroller
            // with no children reports 0x0.
            szContainer.Width = Math.Max( 0,
                checked( szContainer.Width - 1 ) );
            szContainer.Height = Math.Max( 0,
                checked( szContainer.Height - 1 ) );
            return szContainer;
        }
        #endregion

        #region Scroll with other tools members

        /// <summary>
        /// Pixels moved by one line step in each direction; used by the Line* methods and the arrow
        /// buttons of the bars.
        /// </summary>
        private Size m_sizeLine = new Size( 60, 60 );
        /// <summary>
        /// Determines the size of movement of a single scroll operation as a size.
        /// </summary>
        public Size SizeLine {
            get {
                return m_sizeLine;
            }
            set {
                m_sizeLine = value;
            }
        }

        /// <summary>
        /// Determines the size of the visible part of the HeaderScroller.
        /// </summary>
        public Size SizePage {
            get {
                // One page is exactly the current client area, including any shrinkage caused by
                // visible scrollbars.
                return this.ClientRectangle.Size;
            }
        }

        /// <summary>
        /// Computes the relative scroll range, that is, the absolute scroll range minus the size of the control.
        /// </summary>
        public virtual Size ScrollSize {
            get {
                // Range is the content extent minus the client size, floored at zero. Example:
                // content 1000x800 with client 400x300 gives 600x500.
                Size szContainer = this.RealScrolledContainerSize();
                szContainer.Width = checked( szContainer.Width -
                    this.ClientSize.Width );
                szContainer.Height = checked( szContainer.Height -
                    this.ClientSize.Height );
                szContainer.Width = Math.Max( szContainer.Width,
                    0 );
                szContainer.Height = Math.Max( szContainer.Height,
                    0 );
                Point ptScrollPoint = this.ScrollPosition;
                // When the content shrinks below the current position, the previous larger range
                // is kept. Example: old width 700, new width 600, position X 650 returns 700. This
                // keeps the current position valid until a caller clamps it down.
                if( m_sizeOldScroll.Width > szContainer.Width ) {
                    if( this.ScrollPosition.X > szContainer.Width ) {
                        szContainer.Width = m_sizeOldScroll.Width;
                    }
                }
                if( m_sizeOldScroll.Height > szContainer.Height ) {
                    if( this.ScrollPosition.Y > szContainer.Height ) {
                        szContainer.Height = m_sizeOldScroll.Height;
                    }
                }
                // Every read stores its result, so each call to this getter can change what the
                // next call returns.
                m_sizeOldScroll = szContainer;
                return szContainer;
            }
        }

        /// <summary>
        /// Cached visibility that ResizeContainerAndScrollbars uses for its decisions; the
        /// properties below read and write the bars themselves.
        /// </summary>
        private bool m_bVScrollVisible = true;
        private bool m_bHScrollVisible = true;
        protected virtual bool VScrollVisible {
            get {
                return OSApi.OSWnd.Bars.GetVisible( this, OSApi.OSWnd.Bars.SBTYPE.SB_VERT );
            }
            // A bar turned off through ShowVScrollBar is always hidden, whatever value is
            // assigned.
            set {
                if( ShowVScrollBar == false ) {
                    OSApi.OSWnd.Bars.SetVisible( this, OSApi.OSWnd.Bars.SBTYPE.SB_VERT,
                        false );
                } else {
                    OSApi.OSWnd.Bars.SetVisible( this, OSApi.OSWnd.Bars.SBTYPE.SB_VERT,
                        value );
                }
            }
        }
        protected virtual bool HScrollVisible {
            get {
                return OSApi.OSWnd.Bars.GetVisible( this, OSApi.OSWnd.Bars.SBTYPE.SB_HORZ );
            }
            // A bar turned off through ShowHScrollBar is always hidden, whatever value is
            // assigned.
            set {
                if( ShowHScrollBar == false ) {
                    OSApi.OSWnd.Bars.SetVisible( this, OSApi.OSWnd.Bars.SBTYPE.SB_HORZ,
                        false );
                } else {
                    OSApi.OSWnd.Bars.SetVisible( this, OSApi.OSWnd.Bars.SBTYPE.SB_HORZ,
                        value );
                }
            }
        }

        private bool m_bShowHScrollBar = true;
        /// <summary>
        /// Determines whether the horizontal scrollbar can be be displayed.
        /// </summary>
        public bool ShowHScrollBar {
            get {
                return m_bShowHScrollBar;
            }
            set {
                // Layout is recalculated only when the value actually changes.
                if( m_bShowHScrollBar != value ) {
                    m_bShowHScrollBar = value;
                    this.RecalcLayout();
                }
            }
        }

        private bool m_bShowVScrollBar = true;
        /// <summary>
        /// Determines whether the vertical scrollbar can be be displayed.
        /// </summary>
        public bool ShowVScrollBar {
            get {
                return m_bShowVScrollBar;
            }
            set {
                // Layout is recalculated only when the value actually changes.
                if( m_bShowVScrollBar != value ) {
                    m_bShowVScrollBar = value;
                    this.RecalcLayout();
                }
            }
        }

        /// <summary>
        /// Absolute point shown at the client origin. DoScroll updates it, and OnRecalcClientLayout
        /// can move it without scrolling any child.
        /// </summary>
        protected Point m_ptCurrentScrollPosition = new Point( 0, 0 );
        /// <summary>
        /// Scrolls the page by size the specified point. The upper left corner becomes the new scroll
        /// position. The point must be specified in positive numbers.
        /// </summary>
        public Point ScrollPosition {
            get {
                return m_ptCurrentScrollPosition;
            }
            set {
                // Clamps to [0, ScrollSize] on each axis. Example: (-20, 900) with a range of
                // 600x500 becomes (0, 500). ScrollSize is read again for each bound and records
                // its result each time.
                value.X = ( value.X >= 0 ) ? value.X : 0;
                value.X = ( value.X <= ScrollSize.Width ) ? value.X : ScrollSize.Width;
                value.Y = ( value.Y >= 0 ) ? value.Y : 0;
                value.Y = ( value.Y <= ScrollSize.Height ) ? value.Y : ScrollSize.Height;
                // Positions are read back from the native bars, so a bar is only written when it
                // differs, and only while that bar is allowed.
                Point ptOldScrollPosition = new Point(
                    OSApi.OSWnd.Bars.GetPos( this, OSApi.OSWnd.Bars.SBTYPE.SB_HORZ ),
                    OSApi.OSWnd.Bars.GetPos( this, OSApi.OSWnd.Bars.SBTYPE.SB_VERT ) );
                if( ( ptOldScrollPosition.X != value.X ) &&
                    this.ShowHScrollBar ) {
                    OSApi.OSWnd.Bars.SetPos( this, OSApi.OSWnd.Bars.SBTYPE.SB_HORZ,
                        value.X, true );
                }
                if( ( ptOldScrollPosition.Y != value.Y ) &&
                    this.ShowVScrollBar ) {
                    OSApi.OSWnd.Bars.SetPos( this, OSApi.OSWnd.Bars.SBTYPE.SB_VERT,
                        value.Y, true );
                }
                // Children are moved by DoScroll, which compares the value with the stored
                // position rather than with the bar positions.
                this.DoScroll( value );
            }
        }

        /// <summary>
        /// The paging and line methods compute an unclamped target and rely on the ScrollPosition
        /// setter to clamp it to the range.
        /// </summary>
        public void PageUp() {
            this.ScrollPosition = new Point(
                this.ScrollPosition.X,
                checked( this.ScrollPosition.Y - this.SizePage.Height ) );
        }

        public void PageDown() {
            this.ScrollPosition = new Point(
                this.ScrollPosition.X,
                checked( this.ScrollPosition.Y + this.SizePage.Height ) );
        }

        public void PageLeft() {
            this.ScrollPosition = new Point(
                checked( this.ScrollPosition.X - this.SizePage.Width ),
                this.ScrollPosition.Y );
        }

        public void PageRight() {
            this.ScrollPosition = new Point(
                checked( this.ScrollPosition.X + this.SizePage.Width ),
                this.ScrollPosition.Y );
        }

        public void LineUp() {
            this.ScrollPosition = new Point(
                this.ScrollPosition.X,
                checked( this.ScrollPosition.Y - this.SizeLine.Height ) );
        }

        public void LineDown() {
            this.ScrollPosition = new Point(
                this.ScrollPosition.X,
                checked( this.ScrollPosition.Y + this.SizeLine.Height ) );
        }

        public void LineRight() {
            this.ScrollPosition = new Point(
                checked( this.ScrollPosition.X + this.SizeLine.Width ),
                this.ScrollPosition.Y );
        }

        public void LineLeft() {
            this.ScrollPosition = new Point(
                checked( this.ScrollPosition.X - this.SizeLine.Width ),
                this.ScrollPosition.Y );
        }

        /// <summary>
        /// Subtracts the scroll offset. Example: absolute (500,300) with scroll (200,100) is client
        /// (300,200); ClientToAbsolute does the reverse.
        /// </summary>
        public Point AbsoluteToClient( Point point ) {
            point.X = checked( point.X - this.ScrollPosition.X );
            point.Y = checked( point.Y - this.ScrollPosition.Y );
            return point;
        }

        public Point ClientToAbsolute( Point point ) {
            point.X = checked( point.X + this.ScrollPosition.X );
            point.Y = checked( point.Y + this.ScrollPosition.Y );
            return point;
        }

        /// <summary>
        /// The rectangle is in absolute coordinates. Partial mode needs any overlap with the
        /// visible area, and full mode needs rc to lie fully inside it.
        /// </summary>
        public bool IsRectVisible( Rectangle rc, bool bPartialOK ) {
            Rectangle rcVisible = new Rectangle( this.ScrollPosition,
                ScrolledContainer.ClientSize );

            if( !rcVisible.IntersectsWith( rc ) ) {
                return false;
            }
            if( bPartialOK ) {
                return true;
            }
            rcVisible.Intersect( rc );
            return ( rc == rcVisible );
        }

        /// <summary>
        /// Scrolls as little as needed on each axis. A rectangle above or left of the view is
        /// aligned to the top or left edge, and one below or right of it to the bottom or right
        /// edge. Example: client height 300 with the view at Y 100 to 400 and rc spanning 450 to
        /// 500 sets Y to 500 − 300 = 200, then clamps it to [0, ScrollSize.Height].
        /// </summary>
        public void MakeRectVisible( Rectangle rc ) {
            if( IsRectVisible( rc, false ) ) {
                return;
            }
            Rectangle rcVisible = new Rectangle( this.ScrollPosition,
                ScrolledContainer.ClientSize );
            Point ptScrollPosition = this.ScrollPosition;

            if( rc.Top < rcVisible.Top ) {
                ptScrollPosition.Y = Math.Min(
                    this.ScrollSize.Height,
                    Math.Max( 0, rc.Top ) );
            } else if( rc.Bottom > rcVisible.Bottom ) {
                ptScrollPosition.Y = Math.Max( 0,
                    Math.Min( this.ScrollSize.Height,
                    checked( rc.Bottom - ScrolledContainer.ClientSize.Height ) ) );
            }
            if( rc.Left < rcVisible.Left ) {
                ptScrollPosition.X = Math.Min(
                    this.ScrollSize.Width,
                    Math.Max( 0, rc.Left ) );
            } else if( rc.Right > rcVisible.Right ) {
                ptScrollPosition.X = Math.Max( 0,
                    Math.Min( this.ScrollSize.Width,
                    checked( rc.Right - ScrolledContainer.ClientSize.Width ) ) );
            }
            this.ScrollPosition = ptScrollPosition;
        }

        /// <summary>
        /// When true, moves are batched through DeferWindowPos and window contents are shifted with
        /// ScrollWindow. When false, children's Location properties are set and the controls are
        /// invalidated.
        /// </summary>
        private bool m_bEnableUnmanagedScrollOptimization = true;
        public bool EnableUnmanagedScrollOptimization {
            get {
                return m_bEnableUnmanagedScrollOptimization;
            }
            set {
                m_bEnableUnmanagedScrollOptimization = value;
            }
        }

        private bool m_bInsideResize = false;
        /// <summary>
        /// Adjusts bar visibility in a loop until it is stable, because showing or hiding one bar
        /// changes the client area and so the range of the other. The m_bInsideResize flag makes
        /// nested calls return at once.
        /// </summary>
        private void ResizeContainerAndScrollbars() {
            if( m_bInsideResize ) {
                return;
            }
            m_bInsideResize = true;
            Size szNewScroll;
            while( true ) {
                Size szOldScroll = m_sizeOldScroll;
                szNewScroll = this.ScrollSize;
                Size szClient = OSApi.OSWnd.Bars.Size;
                // When both bars are shown and the remaining range fits within
                // OSApi.OSWnd.Bars.Size on both axes, both bars are hidden and the range is set to
                // zero, ending the loop.
                if( ( ( szNewScroll.Width != 0 ) ||
                    ( szNewScroll.Height != 0 ) ) &&
                    ( szNewScroll.Width <= szClient.Width ) &&
                    ( szNewScroll.Height <= szClient.Height ) &&
                    this.m_bVScrollVisible &&
                    this.m_bHScrollVisible ) {
                    this.HScrollVisible =
                        this.m_bHScrollVisible = false;
                    this.VScrollVisible =
                        this.m_bVScrollVisible = false;
                    szNewScroll = new Size( 0, 0 );
                    break;
                }

                // Hides a bar that is no longer needed or not allowed. Each change restarts the
                // loop so that ScrollSize is measured again with the new client size.
                if( ( szNewScroll.Width == 0 ) && this.m_bHScrollVisible ||
                    ( this.ShowHScrollBar == false ) && this.m_bHScrollVisible ) {
                    this.HScrollVisible = this.m_bHScrollVisible = false;
                    continue;
                }
                if( ( szNewScroll.Height == 0 ) && this.m_bVScrollVisible ||
                    ( this.ShowVScrollBar == false ) && this.m_bVScrollVisible ) {
                    this.VScrollVisible = this.m_bVScrollVisible = false;
                    continue;
                }

                // Shows a bar that is needed and allowed, then measures again, since the new bar
                // may create overflow on the other axis.
                if( ( szNewScroll.Width > 0 ) &&
                    ( this.m_bHScrollVisible == false ) &&
                    this.ShowHScrollBar ) {
                    this.HScrollVisible = this.m_bHScrollVisible = true;
                    continue;
                }
                if( ( szNewScroll.Height > 0 ) &&
                    ( this.m_bVScrollVisible == false ) &&
                    this.ShowVScrollBar ) {
                    this.VScrollVisible = this.m_bVScrollVisible = true;
                    continue;
                }
                break;
            }
            // Bar maximums are written only when they differ, and only for bars left visible.
            if( this.m_bVScrollVisible ) {
                if( OSApi.OSWnd.Bars.GetMaxValue( this, OSApi.OSWnd.Bars.SBTYPE.SB_VERT ) !=
                    szNewScroll.Height ) {
                    OSApi.OSWnd.Bars.SetMaxValue( this, OSApi.OSWnd.Bars.SBTYPE.SB_VERT,
                        szNewScroll.Height, true );
                }
            }
            if( this.m_bHScrollVisible ) {
                if( OSApi.OSWnd.Bars.GetMaxValue( this, OSApi.OSWnd.Bars.SBTYPE.SB_HORZ ) !=
                    szNewScroll.Width ) {
                    OSApi.OSWnd.Bars.SetMaxValue( this, OSApi.OSWnd.Bars.SBTYPE.SB_HORZ,
                        szNewScroll.Width, true );
                }
            }
            // Pulls the position back inside the settled range. A range just shrunk to zero
            // therefore scrolls fully back to the origin.
            Point ptScrollPoint = ScrollPosition;
            if( ptScrollPoint.X > szNewScroll.Width ) {
                ptScrollPoint.X = szNewScroll.Width;
            }
            if( ptScrollPoint.Y > szNewScroll.Height ) {
                ptScrollPoint.Y = szNewScroll.Height;
            }
            if( ptScrollPoint != ScrollPosition ) {
                ScrollPosition = ptScrollPoint;
            }
            m_bInsideResize = false;
        }

        /// <summary>
        /// Finds how far IHeaderScrolled children reach left of or above the absolute origin,
        /// returned as positive amounts. Example: one child with RealLocation (-30,10) at scroll
        /// (0,0) gives 30x0. Children lying entirely at positive coordinates give 0x0.
        /// </summary>
        public Size NegativeScrollSize() {
            Size szNegativeScroll = new Size( 0, 0 );
            foreach( Control ctrl in Controls ) {
                if( !( ctrl is IHeaderScrolled ) ) {
                    continue;
                }
                IHeaderScrolled ctrlHS = (IHeaderScrolled)ctrl;
                Point ptAbsLocation = this.ClientToAbsolute( ctrlHS.RealLocation );
                szNegativeScroll.Width = Math.Min( ptAbsLocation.X,
                    szNegativeScroll.Width );
                szNegativeScroll.Height = Math.Min( ptAbsLocation.Y,
                    szNegativeScroll.Height );
            }
            if( szNegativeScroll.Width > 0 ) {
                szNegativeScroll.Width = 0;
            }
            if( szNegativeScroll.Height > 0 ) {
                szNegativeScroll.Height = 0;
            }
            szNegativeScroll.Width = Math.Abs( szNegativeScroll.Width );
            szNegativeScroll.Height = Math.Abs( szNegativeScroll.Height );
            return szNegativeScroll;
        }

        /// <summary>
        /// Starts at (-1,-1), so the first ScrollSize read never keeps an older, larger range.
        /// </summary>
        private Size m_sizeOldScroll = new Size( -1, -1 );
        /// <summary>
        /// Sets each allowed bar's maximum to the current range, with a floor of 1.
        /// </summary>
        private void RecalcScrollBars() {
            Size szScroll = this.ScrollSize;
            if( this.ShowHScrollBar ) {
                OSApi.OSWnd.Bars.SetMaxValue( this, OSApi.OSWnd.Bars.SBTYPE.SB_HORZ,
                    Math.Max( szScroll.Width, 1 ), true );
            }
            if( this.ShowVScrollBar ) {
                OSApi.OSWnd.Bars.SetMaxValue( this, OSApi.OSWnd.Bars.SBTYPE.SB_VERT,
                    Math.Max( szScroll.Height, 1 ), true );
            }
        }

        public event EventHandler RecalcClientLayout;
        protected virtual void OnRecalcClientLayout( EventArgs e ) {
            // Content sitting left of or above the origin is counted as already scrolled past. The
            // stored position is raised by that amount without moving any child. Example: position
            // (0,0) with negative extent 30x0 becomes (30,0).
            Size szNegativeScrollSize = this.NegativeScrollSize();
            if( ( szNegativeScrollSize.Width != 0 ) ||
                ( szNegativeScrollSize.Height != 0 ) ) {
                m_ptCurrentScrollPosition.X = checked( m_ptCurrentScrollPosition.X +
                    szNegativeScrollSize.Width );
                m_ptCurrentScrollPosition.Y = checked( m_ptCurrentScrollPosition.Y +
                    szNegativeScrollSize.Height );
            }
            // A RecalcClientLayout subscriber replaces the default work completely. Bars and large
            // children are then left to the handler, although the position shift above has already
            // been applied.
            if( RecalcClientLayout != null ) {
                RecalcClientLayout( this, e );
                return;
            }
            ResizeContainerAndScrollbars();
            // Each LargeHeaderScrolled is re-fitted with a zero scroll delta and no batch, so its
            // bounds are set directly.
            foreach( Control ctrl in this.ScrolledContainer.Controls ) {
                if( ctrl is LargeHeaderScrolled ) {
                    this.UpdateScrolledControlSize(
                        (LargeHeaderScrolled)ctrl,
                        new Size( 0, 0 ),
                        null );
                }
            }
        }
        public void RecalcLayout() {
            OnRecalcClientLayout( new EventArgs() );
        }

        /// <summary>
        /// Any change in the scroller's own size reruns layout.
        /// </summary>
        protected override void OnSizeChanged( EventArgs e ) {
            base.OnSizeChanged( e );
            this.RecalcLayout();
        }


        protected override void OnControlAdded( ControlEventArgs e ) {
            // RealLocation is taken from the current Location before the child is counted, so a
            // newly added child starts with the two in agreement.
            if( e.Control is IHeaderScrolled ) {
                ( (IHeaderScrolled)e.Control ).RealLocation = e.Control.Location;
            }
            base.OnControlAdded( e );
            // Every child is watched for Move and SizeChanged, so any change in its geometry
            // reruns layout unless recalculation is suppressed.
            e.Control.Move += new EventHandler( Control_Move );
            e.Control.SizeChanged += new EventHandler( Control_SizeChanged );
            if( !m_bRecalcIgnore ) {
                this.RecalcLayout();
            }
        }

        protected override void OnControlRemoved( ControlEventArgs e ) {
            base.OnControlRemoved( e );
            // Unsubscribing with a new delegate works because delegates with the same target and
            // method compare equal.
            e.Control.Move -= new EventHandler( Control_Move );
            e.Control.SizeChanged -= new EventHandler( Control_SizeChanged );
            // Layout is skipped during disposal, since the children are being torn down.
            if( !( base.Disposing || m_bRecalcIgnore ) ) {
                this.RecalcLayout();
            }
        }

        public event EventHandler ChildControlMove;
        protected virtual void OnChildControlMove( object sender, EventArgs e ) {
            if( ChildControlMove != null ) {
                ChildControlMove( sender, e );
            }
            // Syncing RealLocation from Location is skipped while m_bRecalcIgnore is set. Moves
            // made by scrolling leave a clipped LargeHeaderScrolled at Location 0 while its
            // RealLocation stays negative, and copying it here would lose that.
            if( !m_bRecalcIgnore ) {
                if( sender is IHeaderScrolled ) {
                    ( (IHeaderScrolled)sender ).RealLocation = ( (Control)sender ).Location;
                }
                this.RecalcLayout();
            }
        }

        private void Control_Move( object sender, EventArgs e ) {
            this.OnChildControlMove( sender, e );
        }

        public event EventHandler ChildControlResize;
        protected virtual void OnChildControlResize( object sender, EventArgs e ) {
            // Subscribers are notified even while recalculation is suppressed; only the layout
            // pass is skipped.
            if( ChildControlResize != null ) {
                ChildControlResize( sender, e );
            }
            if( !m_bRecalcIgnore ) {
                this.RecalcLayout();
            }
        }
        private void Control_SizeChanged( object sender, EventArgs e ) {
            this.OnChildControlResize( sender, e );
        }

        /// <summary>
        /// Places a child at a client position, setting RealLocation and Location first.
        /// OnControlAdded therefore copies a matching value, and the layout pass started by adding
        /// it re-fits its size.
        /// </summary>
        public void AddControl( IHeaderScrolled c, Point ptPosition ) {
            c.RealLocation = ptPosition;
            if( c is Control ) {
                ( (Control)c ).Location = ptPosition;
            }
            // Starting size is the smallest of MinimumVisibleBodySize, the real size and the
            // container size, floored at zero. Example: real 800x600, minimum 200x150 and
            // container 500x400 give 200x150.
            if( c is LargeHeaderScrolled ) {
                Size szControlSize = ( (LargeHeaderScrolled)c ).GetRealSize();
                Size szMinBodySize = ( (LargeHeaderScrolled)c ).MinimumVisibleBodySize;
                szControlSize.Width = Math.Max( 0,
                    Math.Min( szMinBodySize.Width,
                    Math.Min( szControlSize.Width,
                    this.ScrolledContainer.Width ) ) );
                szControlSize.Height = Math.Max( 0,
                    Math.Min( szMinBodySize.Height,
                    Math.Min( szControlSize.Height,
                    this.ScrolledContainer.Height ) ) );
                ( (Control)c ).Size = szControlSize;
            }
            ScrolledContainer.Controls.Add( (Control)c );
        }

        /// <summary>
        /// Sets RealLocation before Location, so the Move handler that fires next finds the two
        /// already matching.
        /// </summary>
        public void SetControlPosition( IHeaderScrolled c, Point ptPosition ) {
            c.RealLocation = ptPosition;
            if( c is Control ) {
                ( (Control)c ).Location = ptPosition;
            }
        }

        /// <summary>
        /// Tells the control which axes changed, then shifts what it shows by sizeScroll. A control
        /// implementing IPerformInternalScrolling with SwitchedOn does all the shifting itself.
        /// </summary>
        private void ScrollControl( LargeHeaderScrolled lhs, Size sizeScroll ) {
            LargeHeaderScrolled.ScrollType eType = LargeHeaderScrolled.ScrollType.None;
            if( sizeScroll.Width != 0 ) {
                eType |= LargeHeaderScrolled.ScrollType.Horizontal;
            }
            if( sizeScroll.Height != 0 ) {
                eType |= LargeHeaderScrolled.ScrollType.Vertical;
            }
            if( eType != LargeHeaderScrolled.ScrollType.None ) {
                lhs.OnControlScrolled( eType );
            }

            if( ( lhs is IPerformInternalScrolling ) &&
                ( (IPerformInternalScrolling)lhs ).SwitchedOn ) {
                ( (IPerformInternalScrolling)lhs ).DoScroll( sizeScroll );
                return;
            }

            // Without the optimization, every child is moved and the whole control repainted. With
            // it, only the area to the right of the left header strip is scrolled, so the header
            // stays in place.
            if( ( sizeScroll.Width != 0 ) ) {
                if( EnableUnmanagedScrollOptimization == false ) {
                    foreach( Control ctrl in lhs.Controls ) {
                        ctrl.Location = new Point(
                            checked( ctrl.Location.X - sizeScroll.Width ),
                            ctrl.Location.Y );
                    }
                    lhs.Invalidate( false );
                } else {
                    Rectangle rcInvalidate = new Rectangle( lhs.LeftHeaderWidth, 0,
                        lhs.ClientRectangle.Width, lhs.ClientRectangle.Height );
                    OSApi.OSWnd.ScrollWindow( lhs, checked( 0 - sizeScroll.Width ), 0, rcInvalidate );
                }
            }
            if( ( sizeScroll.Height != 0 ) ) {
                if( EnableUnmanagedScrollOptimization == false ) {
                    foreach( Control ctrl in lhs.Controls ) {
                        ctrl.Location = new Point(
                            ctrl.Location.X,
                            checked( ctrl.Location.Y - sizeScroll.Height ) );
                    }
                    lhs.Invalidate( false );
                } else {
                    // The rectangle starts at the top header height, so vertical scrolling leaves
                    // the top header strip untouched.
                    Rectangle rcInvalidate = new Rectangle( 0, lhs.TopHeaderHeight,
                        lhs.ClientRectangle.Width, lhs.ClientRectangle.Height );
                    OSApi.OSWnd.ScrollWindow( lhs, 0, checked( 0 - sizeScroll.Height ), rcInvalidate );
                }
            }
        }

        /// <summary>
        /// Re-fits one LargeHeaderScrolled after the content moves by sizeScroll, and returns the
        /// batch descriptor. With a null descDeferMove or the optimization off, bounds are applied
        /// at once; otherwise they are queued into the batch.
        /// </summary>
        private DeferMoveDesc UpdateScrolledControlSize( LargeHeaderScrolled lhs, Size sizeScroll,
            DeferMoveDesc descDeferMove ) {
            // The previous flag is saved and restored, so bound changes made here do not start a
            // nested layout pass, whatever the caller had set.
            bool blSaveRecalcIgnore = m_bRecalcIgnore;
            m_bRecalcIgnore = true;

            // size computation
            Point ptControlInAbsOrigin = lhs.ClientToAbsolute( new Point( 0, 0 ) );
            // The content point at the control's origin is noted before the move and clamped to
            // the real size; it is compared with the point after the move further down.
            Size szFullRealSize = lhs.GetRealSize();
            Size szControlSize = szFullRealSize;
            ptControlInAbsOrigin.X = Math.Max( 0,
                Math.Min( ptControlInAbsOrigin.X, szFullRealSize.Width ) );
            ptControlInAbsOrigin.Y = Math.Max( 0,
                Math.Min( ptControlInAbsOrigin.Y, szFullRealSize.Height ) );

            // RealLocation takes the full scroll delta and can go negative. The on-screen position
            // below is clamped to zero instead.
            lhs.RealLocation = new Point(
                checked( lhs.RealLocation.X - sizeScroll.Width ),
                checked( lhs.RealLocation.Y - sizeScroll.Height )
                );

            // Visible size is the real size minus whatever lies left of or above the container.
            // Example: real width 1000 at RealLocation X −250 leaves 750, placed at X 0.
            szControlSize.Width = checked( szControlSize.Width + ( ( lhs.RealLocation.X < 0 ) ?
                lhs.RealLocation.X : 0 ) );
            szControlSize.Height = checked( szControlSize.Height +
                ( ( lhs.RealLocation.Y < 0 ) ? lhs.RealLocation.Y : 0 ) );

            Point ptNewPosition = new Point(
                ( lhs.RealLocation.X < 0 ) ? 0 : lhs.RealLocation.X,
                ( lhs.RealLocation.Y < 0 ) ? 0 : lhs.RealLocation.Y );

            // The visible part is then capped to the container. Continuing the example, with a
            // container 500 wide the width becomes 500.
            szControlSize.Height = Math.Max( 0,
                Math.Min( this.ScrolledContainer.Height, szControlSize.Height ) );
            szControlSize.Width = Math.Max( 0,
                Math.Min( this.ScrolledContainer.Width, szControlSize.Width ) );
            Size szForcedSize = szControlSize;
            // The body is kept at least min(real size, MinimumVisibleBodySize) but no larger than
            // the container. Example: real width 1000 at X −900 leaves 100; with a minimum of 200
            // the width is forced to 200.
            szForcedSize.Width = Math.Min( Math.Max( szControlSize.Width,
                Math.Min( szFullRealSize.Width, lhs.MinimumVisibleBodySize.Width ) ),
                this.ScrolledContainer.Width );
            szForcedSize.Height = Math.Min( Math.Max( szControlSize.Height,
                Math.Min( szFullRealSize.Height, lhs.MinimumVisibleBodySize.Height ) ),
                this.ScrolledContainer.Height );

            // Growth from forcing is taken off the position, so the control slides left or up
            // instead of past the scrolled edge. In the example above, X becomes 0 − (200 − 100) =
            // −100.
            ptNewPosition.X = checked( ptNewPosition.X - ( szForcedSize.Width - szControlSize.Width ) );
            ptNewPosition.Y = checked( ptNewPosition.Y - ( szForcedSize.Height - szControlSize.Height ) );
            szControlSize = szForcedSize;

            // The content point at the origin is found again for the new position. Its difference
            // from the earlier point is the amount to scroll inside the control; it is zero when
            // only the outer bounds change.
            Point ptNewAbsOrigin = lhs.ClientToAbsoluteForControlPosition( new Point( 0, 0 ), ptNewPosition );
            ptNewAbsOrigin.X = Math.Max( 0,
                Math.Min( ptNewAbsOrigin.X, szFullRealSize.Width ) );
            ptNewAbsOrigin.Y = Math.Max( 0,
                Math.Min( ptNewAbsOrigin.Y, szFullRealSize.Height ) );
            Size szScrollToDo = new Size(
                checked( ptNewAbsOrigin.X - ptControlInAbsOrigin.X ),
                checked( ptNewAbsOrigin.Y - ptControlInAbsOrigin.Y )
                );

            // scroll visables
            this.ScrollControl( lhs, szScrollToDo );

            // position move done here
            Rectangle rcToDo = new Rectangle( ptNewPosition, szControlSize );
            // Nothing is moved or queued when the bounds are already correct.
            if( rcToDo != lhs.Bounds ) {
                if( descDeferMove == null ||
                    EnableUnmanagedScrollOptimization == false ) {
                    if( rcToDo != lhs.Bounds ) {
                        bool blSizeChanged = ( rcToDo.Size != lhs.Size );
                        lhs.Bounds = rcToDo;
                        if( blSizeChanged ) {
                            lhs.Invalidate( true );
                        }
                    }
                } else {
                    // Queued moves never activate the control or change z-order; NOMOVE and NOSIZE
                    // are added when one part is unchanged.
                    const OSApi.DeferMove.DeferFlags flSetPosSize =
                        OSApi.DeferMove.DeferFlags.SWP_NOACTIVATE |
                        OSApi.DeferMove.DeferFlags.SWP_NOZORDER |
                        OSApi.DeferMove.DeferFlags.SWP_NOOWNERZORDER;
                    OSApi.DeferMove.DeferFlags flDeferFlags = flSetPosSize;

                    if( rcToDo.Location == lhs.Bounds.Location ) {
                        flDeferFlags |= OSApi.DeferMove.DeferFlags.SWP_NOMOVE;
                    }

                    if( rcToDo.Size == lhs.Bounds.Size ) {
                        flDeferFlags |= OSApi.DeferMove.DeferFlags.SWP_NOSIZE;
                        // skip wasted space invalidation
                    } else {
                        // On resize, old pixels are not copied. If only the size changes, redraw
                        // is also turned off and just the strip gained or lost is marked for
                        // repaint.
                        flDeferFlags |= OSApi.DeferMove.DeferFlags.SWP_NOCOPYBITS;

                        if( rcToDo.Location == lhs.Bounds.Location ) {
                            Rectangle rcContainerInval = new Rectangle( 0, 0, 0, 0 );
                            Rectangle rcCtrlInval = new Rectangle( 0, 0, 0, 0 );
                            flDeferFlags |= OSApi.DeferMove.DeferFlags.SWP_NOREDRAW;

                            // One strip is chosen in the order right shrink, right growth, bottom
                            // shrink, bottom growth. Uncovered area belongs to the container, in
                            // its coordinates. New area belongs to the control, in its own client
                            // coordinates.
                            if( lhs.Right > rcToDo.Right ) {
                                rcContainerInval.X = rcToDo.Right;
                                rcContainerInval.Y = lhs.Top;
                                rcContainerInval.Width = checked( lhs.Right - rcToDo.Right );
                                rcContainerInval.Height = lhs.Height;
                            } else if( lhs.Right < rcToDo.Right ) {
                                rcCtrlInval.X = lhs.Width;
                                rcCtrlInval.Y = 0;
                                rcCtrlInval.Width = checked( rcToDo.Right - lhs.Right );
                                rcCtrlInval.Height = lhs.Height;
                            } else if( lhs.Bottom > rcToDo.Bottom ) {
                                rcContainerInval.Y = rcToDo.Bottom;
                                rcContainerInval.X = rcToDo.Left;
                                rcContainerInval.Height = checked( lhs.Bottom - rcToDo.Bottom );
                                rcContainerInval.Width = lhs.Width;
                            } else if( lhs.Bottom < rcToDo.Bottom ) {
                                rcCtrlInval.X = 0;
                                rcCtrlInval.Y = lhs.Height;
                                rcCtrlInval.Width = lhs.Width;
                                rcCtrlInval.Height = checked( rcToDo.Bottom - lhs.Bottom );
                            }
                            if( !( rcCtrlInval.IsEmpty ) ) {
                                descDeferMove.arrCtrlInval.Add( new DeferMoveDesc.CtrlRectInval( lhs, rcCtrlInval ) );
                            }
                            if( !( rcContainerInval.IsEmpty ) ) {
                                // Container strips from several controls are merged into a single
                                // rectangle by union.
                                if( descDeferMove.rcContainerInval.IsEmpty ) {
                                    descDeferMove.rcContainerInval = rcContainerInval;
                                } else {
                                    descDeferMove.rcContainerInval = Rectangle.Union( descDeferMove.rcContainerInval, rcContainerInval );
                                }
                            }
                        }
                    }

                    // The queued call replaces the handle with the one returned, so the same
                    // descriptor carries the batch through to EndDeferWindowPos.
                    descDeferMove.hDeferMove = OSApi.DeferMove.DeferWindowPos(
                        descDeferMove.hDeferMove,
                        lhs.Handle,
                        0,   // ignored
                        rcToDo.X,
                        rcToDo.Y,
                        rcToDo.Width,
                        rcToDo.Height,
                        flDeferFlags
                        );
                }
            }
            m_bRecalcIgnore = blSaveRecalcIgnore;
            return descDeferMove;
        }

        /// <summary>
        /// !!This code assumes that controls don't have children!!
        /// </summary>
        private void DoScroll( Point ptScrollTo ) {
            // Recalculation stays suppressed throughout, so the Move and SizeChanged events raised
            // by these moves do not rewrite RealLocation or restart layout.
            this.m_bRecalcIgnore = true;
            // The delta is measured against the stored position, which becomes the target before
            // any child is updated. A zero delta returns at once.
            Size szScrollToDo = new Size(
                checked( ptScrollTo.X - this.ScrollPosition.X ),
                checked( ptScrollTo.Y - this.ScrollPosition.Y )
                );
            if( szScrollToDo == new Size( 0, 0 ) ) {
                m_bRecalcIgnore = false;
                return;
            }
            m_ptCurrentScrollPosition = ptScrollTo;
            DeferMoveDesc deferMoveDesc = new DeferMoveDesc();
            // The batch is opened with a size hint of 0 only when the optimization is on;
            // otherwise the descriptor carries no handle.
            deferMoveDesc.hDeferMove = EnableUnmanagedScrollOptimization ?
                OSApi.DeferMove.BeginDeferWindowPos( 0 ) : IntPtr.Zero;

            // Children that are not IHeaderScrolled are never moved, so they stay fixed in the
            // client area while the content scrolls.
            foreach( Control ctrl in this.ScrolledContainer.Controls ) {
                if( ctrl is IHeaderScrolled ) {
                    IHeaderScrolled scrolledControl = (IHeaderScrolled)ctrl;
                    if( ctrl is LargeHeaderScrolled ) {
                        deferMoveDesc = this.UpdateScrolledControlSize(
                            (LargeHeaderScrolled)scrolledControl,
                            szScrollToDo, deferMoveDesc );
                    } else {
                        // A plain IHeaderScrolled child is shifted by the negative delta. Example:
                        // RealLocation (100,50) with delta (30,0) becomes (70,50).
                        scrolledControl.RealLocation =
                            new Point(
                                checked( scrolledControl.RealLocation.X - szScrollToDo.Width ),
                                checked( scrolledControl.RealLocation.Y - szScrollToDo.Height )
                            );

                        // Width and height of 0 are ignored here, because SWP_NOSIZE keeps the
                        // current size.
                        if( EnableUnmanagedScrollOptimization ) {
                            deferMoveDesc.hDeferMove = OSApi.DeferMove.DeferWindowPos(
                                deferMoveDesc.hDeferMove,
                                ctrl.Handle,
                                0, // ignored
                                scrolledControl.RealLocation.X,
                                scrolledControl.RealLocation.Y,
                                0,
                                0,
                                OSApi.DeferMove.DeferFlags.SWP_NOZORDER |
                                OSApi.DeferMove.DeferFlags.SWP_NOACTIVATE |
                                OSApi.DeferMove.DeferFlags.SWP_NOOWNERZORDER |
                                OSApi.DeferMove.DeferFlags.SWP_NOSIZE
                                );
                        } else {
                            ctrl.Location = scrolledControl.RealLocation;
                        }
                    }
                }
            }
            // The batch is applied before any strip is invalidated, so those repaints use the
            // final bounds.
            if( EnableUnmanagedScrollOptimization ) {
                OSApi.DeferMove.EndDeferWindowPos( deferMoveDesc.hDeferMove );
                if( !( deferMoveDesc.rcContainerInval.IsEmpty ) ) {
                    this.Invalidate( deferMoveDesc.rcContainerInval, true );
                }
                foreach( DeferMoveDesc.CtrlRectInval ctrlRectInval in deferMoveDesc.arrCtrlInval ) {
                    ctrlRectInval.ctrl.Invalidate( ctrlRectInval.rcInval, true );
                }
            }
            // The flag is always cleared on exit, not restored to the value it had on entry.
            this.m_bRecalcIgnore = false;
        }
        #endregion

        #region Printing Members

        /// <summary>
        /// Printed centred in the default header and used as the print job's name.
        /// </summary>
        private string m_strDocumentName = "HeaderScroller Document";

        public string DocumentName {
            get {
                return m_strDocumentName;
            }
            set {
                m_strDocumentName = value;
            }
        }

        /// <summary>
        /// Builds a print document for this scroller, then either shows it in a full-screen preview
        /// owned by parent or sends it straight to the printer. Any exception is reported in a
        /// message box and not rethrown.
        /// </summary>
        public void Print( Control parent, bool bPreview, PageSettingsEx pageSettings ) {
            HeaderPrintDocument pd = new HeaderPrintDocument( this );
            pd.PageSettingsEx = pageSettings;
            pd.DocumentName = this.DocumentName;
            try {
                if( bPreview ) {
                    using( PrintPreviewDialog ppd = new PrintPreviewDialog() ) {
                        ppd.Document = pd;
                        ppd.UseAntiAlias = true;
                        ppd.MinimumSize = new Size( 375, 250 );
                        ppd.Bounds = Screen.PrimaryScreen.Bounds;
                        ppd.ShowDialog( parent );
                    }
                } else {
                    // StandardPrintController prints without the status dialog that PrintDocument
                    // shows by default.
                    pd.PrintController = new StandardPrintController();
                    pd.Print();
                }
            } catch( Exception ex ) {
                MessageBox.Show( ex.Message );
            }
        }

        public void Print( bool bPreview, PageSettingsEx pageSettings ) {
            this.Print( this, bPreview, pageSettings );
        }

        public void Print( bool bPreview ) {
            this.Print( bPreview, new PageSettingsEx() );
        }


        /// <summary>
        /// Renders one page in three parts, header, footer and body, each clipped to its own area.
        /// The previous clip, page scale and text rendering hint are restored at the end. Each clip
        /// region is disposed when its block ends.
        /// </summary>
        internal void OnPrintPage( PrintPageEventArgsEx e ) {
            Region savedClip = e.PageArgs.Graphics.Clip;
            if( e.PageSettingsEx.PrintHeader ) {
                using( Region rgnTrash =
                           e.PageArgs.Graphics.Clip = new Region( e.HeaderBounds ) ) {
                    OnPrintHeader( e );
                }
            }
            if( e.PageSettingsEx.PrintFooter ) {
                using( Region rgnTrash =
                           e.PageArgs.Graphics.Clip = new Region( e.FooterBounds ) ) {
                    OnPrintFooter( e );
                }
            }

            using( Region rgnTrash =
                       e.PageArgs.Graphics.Clip = new Region( e.PageArgs.MarginBounds ) ) {
                float flOldPageScale = e.PageArgs.Graphics.PageScale;
                // The body is drawn with the page scale the event carries, instead of the default
                // scale.
                e.PageArgs.Graphics.PageScale = e.ComplexPageScale;
                System.Drawing.Text.TextRenderingHint flOldTextRenderingHint = e.PageArgs.Graphics.TextRenderingHint;
                e.PageArgs.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

                // Children are copied to a list first, so changes to the Controls collection made
                // while printing do not disturb the loop.
                ArrayList alControls = new ArrayList();
                foreach( Control ctrl in this.ScrolledControls ) {
                    alControls.Add( ctrl );
                }
                foreach( Control ctrl in alControls ) {
                    // only scrolled controls are printed
                    if( ctrl is IHeaderScrolled ) {
                        // Bounds are built from RealLocation and the real size and converted to
                        // absolute coordinates. Clipped or scrolled-away content is therefore
                        // printed as well.
                        Rectangle rcAbsoluteControlBounds =
                            new Rectangle( ( (IHeaderScrolled)ctrl ).RealLocation,
                            ( (IHeaderScrolled)ctrl ).GetRealSize() );
                        rcAbsoluteControlBounds.Location =
                            this.ClientToAbsolute( rcAbsoluteControlBounds.Location );

                        if( ctrl is LargeHeaderScrolled ) {
                            LargeHeaderScrolled lhs = (LargeHeaderScrolled)ctrl;
                            // Size is recomputed from the real size, the page size and the header
                            // sizes before it is compared with the page area.
                            rcAbsoluteControlBounds.Size = BrireVel.Printing.Tools.CalculateControlSizeWithHeaders(
                                rcAbsoluteControlBounds.Size,
                                e.PageArgs.PageBounds.Size,
                                new Size( lhs.LeftHeaderWidth, lhs.TopHeaderHeight ) );
                            Rectangle rcPrintAreaSingleCtrl = Rectangle.Intersect(
                                rcAbsoluteControlBounds,
                                e.PageAbsBounds );
                            if( !( rcPrintAreaSingleCtrl.IsEmpty ) ) {
                                // The control draws its own part of the page. It gets the top left
                                // of its printed area, offset from the page margins by how far it
                                // starts inside PageAbsBounds.
                                lhs.OnPrintPage( e, new Point(
                                    checked( e.PageArgs.MarginBounds.Left + ( rcPrintAreaSingleCtrl.Left - e.PageAbsBounds.Left ) ),
                                    checked( e.PageArgs.MarginBounds.Top + ( rcPrintAreaSingleCtrl.Top - e.PageAbsBounds.Top ) )
                                    ) );
                            }
                        } else {
                            if( rcAbsoluteControlBounds.IntersectsWith( e.PageAbsBounds ) ) {
                                Rectangle rcPrintAreaSingleCtrl = Rectangle.Intersect(
                                    rcAbsoluteControlBounds,
                                    e.PageAbsBounds );
                                // Other children are copied from their screen image. Example: page
                                // area (800,0,800,1000) and control (700,100,300,200) meet at
                                // (800,100,200,200). The image is drawn at margins plus (0,100),
                                // from source offset (100,0), with size 200x200.
                                OSPrint.PrintControl(
                                    e.PageArgs.Graphics,
                                    ctrl,
                                    new Point(
                                    checked( e.ScalledMargins.Left + ( rcPrintAreaSingleCtrl.Left - e.PageAbsBounds.Left ) ),
                                    checked( e.ScalledMargins.Top + ( rcPrintAreaSingleCtrl.Top - e.PageAbsBounds.Top ) ) ),
                                    new Point(
                                    checked( rcPrintAreaSingleCtrl.Left - rcAbsoluteControlBounds.Left ),
                                    checked( rcPrintAreaSingleCtrl.Top - rcAbsoluteControlBounds.Top ) ),
                                    new Size(
                                    Math.Min( ctrl.Width, rcPrintAreaSingleCtrl.Width ),
                                    Math.Min( ctrl.Height, rcPrintAreaSingleCtrl.Height )
                                    ) );
                            }
                        }
                    }
                }

                e.PageArgs.Graphics.TextRenderingHint = flOldTextRenderingHint;
                e.PageArgs.Graphics.PageScale = flOldPageScale;
            }
            e.PageArgs.Graphics.Clip = savedClip;
        }

        /// <summary>
        /// Fonts and colours used by the default header and footer; they have no effect when
        /// PrintHeader or PrintFooter has a subscriber.
        /// </summary>
        private Font m_fntHeader = new Font( FontFamily.GenericSansSerif, 12.0f );
        private Color m_crHeaderFore = Color.Black;
        private Font m_fntFooter = new Font( FontFamily.GenericSansSerif, 9.0f );
        private Color m_crFooterFore = Color.Black;
        public Font HeaderFont {
            get {
                return this.m_fntHeader;
            }
            set {
                this.m_fntHeader = value;
            }
        }
        public Color HeaderForeColor {
            get {
                return this.m_crHeaderFore;
            }
            set {
                this.m_crHeaderFore = value;
            }
        }
        public Font FooterFont {
            get {
                return this.m_fntFooter;
            }
            set {
                this.m_fntFooter = value;
            }
        }
        public Color FooterForeColor {
            get {
                return this.m_crFooterFore;
            }
            set {
                this.m_crFooterFore = value;
            }
        }
        public event HeaderScrollerPrintHandler PrintHeader;
        protected virtual void OnPrintHeader( PrintPageEventArgsEx e ) {
            // A subscriber replaces the default header, which draws DocumentName centred at the
            // bottom of HeaderBounds.
            if( PrintHeader != null ) {
                PrintHeader( this, e );
                return;
            }
            using( Brush headerBrush = new SolidBrush( this.HeaderForeColor ) ) {
                using( StringFormat sfAlign = new StringFormat() ) {
                    sfAlign.Alignment = StringAlignment.Center;
                    sfAlign.LineAlignment = StringAlignment.Far;
                    e.PageArgs.Graphics.DrawString( DocumentName,
                        HeaderFont, headerBrush, e.HeaderBounds, sfAlign );
                }
            }
        }
        public event HeaderScrollerPrintHandler PrintFooter;
        protected virtual void OnPrintFooter( PrintPageEventArgsEx e ) {
            // A subscriber replaces the default footer. The default draws the print date on the
            // left, the page number in the centre and the page's position on the right.
            if( PrintFooter != null ) {
                PrintFooter( this, e );
                return;
            }
            using( Brush footerBrush = new SolidBrush( this.FooterForeColor ) ) {
                using( StringFormat sfAlign = new StringFormat() ) {
                    sfAlign.Alignment = StringAlignment.Near;
                    sfAlign.LineAlignment = StringAlignment.Near;
                    e.PageArgs.Graphics.DrawString( e.PrintDate.ToShortDateString(),
                        FooterFont, footerBrush, e.FooterBounds, sfAlign );

                    sfAlign.Alignment = StringAlignment.Center;
                    e.PageArgs.Graphics.DrawString( e.CurrentPage.ToString(), FooterFont,
                        footerBrush, e.FooterBounds, sfAlign );

                    sfAlign.Alignment = StringAlignment.Far;
                    // Row and column are shown one-based. Example: Row 0 and Column 2 print
                    // "Page[1,3]".
                    e.PageArgs.Graphics.DrawString( "Page[" +
                        checked( e.Row + 1 ).ToString() + "," +
                        checked( e.Column + 1 ).ToString() + "]", FooterFont,
                        footerBrush, e.FooterBounds, sfAlign );
                }
            }
        }

        #endregion
        /// <summary>
        /// Maps each horizontal scrollbar request to a new position. Thumb tracking and the final
        /// thumb position are handled alike, so content follows the thumb while it is dragged.
        /// </summary>
        protected virtual void OnHScroll( int nRequest, int nPos ) {
            if( nRequest == OSApi.OSWnd.HScrMsg.LEFT ) {
                this.ScrollPosition = new Point( 0, this.ScrollPosition.Y );
            } else if( nRequest == OSApi.OSWnd.HScrMsg.RIGHT ) {
                this.ScrollPosition = new Point( this.ScrollSize.Width, this.ScrollPosition.Y );
            } else if( nRequest == OSApi.OSWnd.HScrMsg.LINELEFT ) {
                this.LineLeft();
            } else if( nRequest == OSApi.OSWnd.HScrMsg.LINERIGHT ) {
                this.LineRight();
            } else if( nRequest == OSApi.OSWnd.HScrMsg.PAGELEFT ) {
                this.PageLeft();
            } else if( nRequest == OSApi.OSWnd.HScrMsg.PAGERIGHT ) {
                this.PageRight();
            } else if( nRequest == OSApi.OSWnd.HScrMsg.THUMBPOSITION ) {
                this.ScrollPosition = new Point( nPos, this.ScrollPosition.Y );
            } else if( nRequest == OSApi.OSWnd.HScrMsg.THUMBTRACK ) {
                this.ScrollPosition = new Point( nPos, this.ScrollPosition.Y );
            }
        }
        /// <summary>
        /// Vertical counterpart of OnHScroll. Page requests repeat the PageUp and PageDown
        /// arithmetic, and the setter clamps every result.
        /// </summary>
        protected virtual void OnVScroll( int nRequest, int nPos ) {
            if( nRequest == OSApi.OSWnd.VScrMsg.BOTTOM ) {
                this.ScrollPosition = new Point( this.ScrollPosition.X, this.ScrollSize.Height );
            } else if( nRequest == OSApi.OSWnd.VScrMsg.TOP ) {
                this.ScrollPosition = new Point( this.ScrollPosition.X, 0 );
            } else if( nRequest == OSApi.OSWnd.VScrMsg.LINEUP ) {
                this.LineUp();
            } else if( nRequest == OSApi.OSWnd.VScrMsg.LINEDOWN ) {
                this.LineDown();
            } else if( nRequest == OSApi.OSWnd.VScrMsg.PAGEUP ) {
                this.ScrollPosition = new Point( this.ScrollPosition.X,
                    checked( this.ScrollPosition.Y - this.SizePage.Height ) );
            } else if( nRequest == OSApi.OSWnd.VScrMsg.PAGEDOWN ) {
                this.ScrollPosition = new Point( this.ScrollPosition.X,
                    checked( this.ScrollPosition.Y + this.SizePage.Height ) );
            } else if( nRequest == OSApi.OSWnd.VScrMsg.THUMBPOSITION ) {
                this.ScrollPosition = new Point( this.ScrollPosition.X, nPos );
            } else if( nRequest == OSApi.OSWnd.VScrMsg.THUMBTRACK ) {
                this.ScrollPosition = new Point( this.ScrollPosition.X, nPos );
            }
        }

        /// <summary>
        /// Scroll messages are handled fully here and not passed to the base window procedure.
        /// </summary>
        protected override void WndProc( ref Message m ) {
            if( m.Msg == OSApi.OSWnd.Msg.WM_HSCROLL ) {
                this.OnHScroll( OSApi.OSWnd.HScrMsg.ScrollRequest( ref m ),
                    OSApi.OSWnd.HScrMsg.ScrollPos( ref m ) );
                return;
            }
            if( m.Msg == OSApi.OSWnd.Msg.WM_VSCROLL ) {
                this.OnVScroll( OSApi.OSWnd.VScrMsg.ScrollRequest( ref m ),
                    OSApi.OSWnd.VScrMsg.ScrollPos( ref m ) );
                return;
            }
            base.WndProc( ref m );
        }

        protected override void OnMouseWheel( MouseEventArgs e ) {
            base.OnMouseWheel( e );
            // The wheel delta is used directly as pixels; one notch of 120 up scrolls 120 pixels
            // toward the top, then the setter clamps.
            this.ScrollPosition =
                new Point( this.ScrollPosition.X,
                    checked( this.ScrollPosition.Y - e.Delta ) );
        }

        /// <summary>
        /// Explicit interface members hand back the control's own Controls and ClientSize.
        /// </summary>
        Control.ControlCollection IHeaderScroller.Controls {
            get {
                return Controls;
            }
        }

        Size IHeaderScroller.ClientSize {
            get {
                return ClientSize;
            }
        }
    }
}
