/*
 * Keeps chart reference markers, each with a type, a value, a name, a label, a colour and two
 * visibility flags, and turns each one into a semicolon-separated string and back. Markers holds
 * the markers saved at one location and reads and writes them through ModelChartParams under
 * ISpMarkers and ISpMarker1, ISpMarker2 and so on. It marks itself dirty on any change and passes
 * change notices up to its owner. MarkerCollection owns one Markers bucket per location and
 * rebuilds a merged, de-duplicated, sorted list from them after each load or store. New markers
 * wait in the Unknown bucket until Store moves them to a chosen location and writes every dirty
 * bucket back.
 */
using System;
using System.Collections;
using System.Drawing;
using RiskSolver.Globals;

namespace RiskSolver.UI.Charts
{
    /// <summary>
    /// A single marker. Each setter changes state only when the new value differs, and then reports
    /// to the owning Markers, which becomes dirty and passes the change on.
    /// </summary>
    public class Marker
    {
        #region Declarations

        /// <summary>
        /// Prefix for the per-marker parameter keys; MarkerName appends a 1-based index, so the
        /// first marker is stored as ISpMarker1.
        /// </summary>
        internal const string _Name = "ISpMarker";

        private RiskSolver.Globals.MarkerType _MarkerType;
        /// <summary>
        /// The meaning depends on _MarkerType; for Percentile the MarkerType setter keeps it within
        /// 0 to 99.
        /// </summary>
        private double _Value;
        /// <summary>
        /// Owning bucket, set by Markers.Add, Markers.Load, the string constructor of Markers and
        /// MarkerCollection.Store; it supplies the marker's location and routes change notices.
        /// </summary>
        internal Markers _Parent;
        private bool _bVisible = true;
        private bool _bShowDescription = true;
        private Color _cr = Color.Black;
        private string _strName = "";
        private string _strLabel = "";

        #endregion

        internal Marker()
        {
        }

        /// <summary>
        /// Copies every stored field except _Parent, so the copy belongs to no bucket until the
        /// caller sets it, as Markers.Load does.
        /// </summary>
        internal Marker(Marker m)
        {
            this._MarkerType = m._MarkerType;
            this._Value = m._Value;
            this._bVisible = m._bVisible;
            this._bShowDescription = m._bShowDescription;
            this._cr = m._cr;
            this._strName = m._strName;
            this._strLabel = m._strLabel;
        }

        internal Marker(RiskSolver.Globals.MarkerType markerType, double Value, string strName)
        {
            this._MarkerType = markerType;
            this._Value = Value;
            this._strName = strName;
        }

        internal Marker(RiskSolver.Globals.MarkerType markerType, double Value, string strName, string strLabel)
        {
            this._MarkerType = markerType;
            this._Value = Value;
            this._strName = strName;
            this._strLabel = strLabel;
        }

        /// <summary>
        /// Rebuilds a marker from the text ToString writes, with fields separated by ';': a format
        /// number, the type, the value, the visible and show-description flags as 0 or 1, red,
        /// green, blue, the name and the label. For example 100;1;50;1;0;255;0;0;P50;mid gives type
        /// 1, value 50, visible, description hidden, red colour, name P50 and label mid. int.Parse
        /// and double.Parse throw on malformed fields and use the current culture, as ToString
        /// does.
        /// </summary>
        public Marker(string s)
        {
            // Format numbers above 100 are rejected before any other field is read.
            if (int.Parse(Next(ref s)) > 100)
            {
                // cannot use an object saved by a later version!
                throw new System.ApplicationException("Cannot load a marker. Not Supported version.");
            }
            this._MarkerType = (RiskSolver.Globals.MarkerType)int.Parse(Next(ref s));
            this._Value = double.Parse(Next(ref s));
            this._bVisible = (int.Parse(Next(ref s)) != 0);
            this._bShowDescription = (int.Parse(Next(ref s)) != 0);
            // Color.FromArgb with three arguments always yields a fully opaque colour, so alpha
            // does not survive a round trip.
            this._cr = System.Drawing.Color.FromArgb(int.Parse(Next(ref s)), int.Parse(Next(ref s)), int.Parse(Next(ref s)));
            // The name ends at the next ';'; everything after it, semicolons included, is kept
            // whole as the label.
            this._strName = Next(ref s);
            this._strLabel = s;
        }

        /// <summary>
        /// Compares field by field and ignores _Parent; Markers.IsEqual uses it to decide whether a
        /// load changes anything. Color == also compares whether a colour is a named known colour,
        /// so Color.Black and Color.FromArgb(0, 0, 0) count as different.
        /// </summary>
        internal bool IsEqual(Marker m)
        {
            return this._MarkerType == m._MarkerType &&
                this._Value == m._Value &&
                this._bVisible == m._bVisible &&
                this._bShowDescription == m._bShowDescription &&
                this._cr == m._cr &&
                this._strName == m._strName &&
                this._strLabel == m._strLabel;
        }

        /// <summary>
        /// Splits off the text before the first ';' and leaves the rest in s. When no ';' is left
        /// it returns all of s and empties it, so reading past the last field yields empty strings,
        /// which the int and double parsers reject.
        /// </summary>
        private static string Next(ref string s)
        {
            int i = s.IndexOf(';');
            string sRet = "";
            if (i < 0)
            {
                sRet = s;
                s = "";
            }
            else
            {
                sRet = s.Substring(0, i);
                s = s.Substring(i + 1);
            }
            return sRet;
        }

        /// <summary>
        /// Writes the format number 100 and the fields in the order the string constructor reads
        /// them, with the colour as R, G and B only. Output longer than 220 characters is cut to
        /// 220, so a long name or label comes back shortened.
        /// </summary>
        public override string ToString()
        {
            System.String s = "" + 100.ToString() + ";" + ((int)(this._MarkerType)).ToString() + ";" + this._Value.ToString() + ";" + (this._bVisible ? 1 : 0).ToString() + ";" + (this._bShowDescription ? 1 : 0).ToString() + ";" + this._cr.R.ToString() + ";" + this._cr.G.ToString() + ";" + this._cr.B.ToString() + ";" + this._strName + ";" + this._strLabel;
            if (s.Length > 220)
            {
                s = s.Substring(0, 220);
            }
            return s;
        }

        #region Marker Properties
        /// <summary>
        /// Switching to Percentile clamps the current value into 0 to 99, so 150 becomes 99 and -5
        /// becomes 0. This setter calls _Parent directly, so the marker must already belong to a
        /// Markers.
        /// </summary>
        internal RiskSolver.Globals.MarkerType MarkerType
        {
            get { return this._MarkerType; }
            set
            {
                if (this._MarkerType != value)
                {
                    this._MarkerType = value;
                    if (this._MarkerType == RiskSolver.Globals.MarkerType.Percentile)
                    {
                        if (this._Value < 0)
                            this._Value = 0;
                        else if (this._Value > 99)
                            this._Value = 99;
                    }
                    this._Parent.OnValueChanged(this);
                }
            }
        }

        /// <summary>
        /// The location comes from the owning bucket, and a marker with no parent reports Unknown;
        /// MarkerComparer sorts by this value.
        /// </summary>
        internal RiskSolver.Globals.MarkerLocation MarkerLocation
        {
            get
            {
                if (this._Parent == null)
                    return RiskSolver.Globals.MarkerLocation.Unknown;
                else
                    return this._Parent.MarkerLocation;
            }
        }

        /// <summary>
        /// Unlike the MarkerType setter, this setter does not clamp percentile values. It notifies
        /// only on a real change and only when a parent is set, as the setters below do.
        /// </summary>
        internal double Value
        {
            get { return this._Value; }
            set
            {
                if (this._Value != value)
                {
                    this._Value = value;
                    if (this._Parent != null)
                        this._Parent.OnValueChanged(this);
                }
            }
        }

        /// <summary>
        /// Renaming does not check for duplicates; MarkerCollection.Init later keeps only one
        /// marker per name after lowercasing it and removing spaces.
        /// </summary>
        internal string Name
        {
            get { return this._strName; }
            set
            {
                if (this._strName != value)
                {
                    this._strName = value;
                    if (this._Parent != null)
                        this._Parent.OnValueChanged(this);
                }
            }
        }

        internal bool Visible
        {
            get { return this._bVisible; }
            set
            {
                if (this._bVisible != value)
                {
                    this._bVisible = value;
                    if (this._Parent != null)
                        this._Parent.OnValueChanged(this);
                }
            }
        }

        internal bool ShowDescription
        {
            get { return this._bShowDescription; }
            set
            {
                if (this._bShowDescription != value)
                {
                    this._bShowDescription = value;
                    if (this._Parent != null)
                        this._Parent.OnValueChanged(this);
                }
            }
        }

        internal Color Color
        {
            get { return this._cr; }
            set
            {
                if (this._cr != value)
                {
                    this._cr = value;
                    if (this._Parent != null)
                        this._Parent.OnValueChanged(this);
                }
            }
        }

        internal string Label
        {
            get { return this._strLabel; }
            set
            {
                if (this._strLabel != value)
                {
                    this._strLabel = value;
                    if (this._Parent != null)
                        this._Parent.OnValueChanged(this);
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Carries the marker and an index. The index is the bucket position when a Markers with no
    /// parent raises the event, and the merged-list position when MarkerCollection raises it.
    /// </summary>
    public class MarkersEventArgs : System.EventArgs
    {
        #region Declarations
        protected internal int _nIndex;
        protected internal Marker _Marker;
        #endregion

        internal MarkersEventArgs(int nIndex, Marker marker)
        {
            this._nIndex = nIndex;
            this._Marker = marker;
        }

        internal int Index
        {
            get { return this._nIndex; }
        }

        internal Marker Marker
        {
            get { return this._Marker; }
        }
    }

    /// <summary>
    /// Markers saved at one location. With a parent collection, Add, Remove, Clear and Load only
    /// mark it dirty or stay silent, and value changes go on to the collection; with no parent it
    /// raises its own events.
    /// </summary>
    public class Markers
    {
        #region Declarations
        /// <summary>
        /// Bucket contents in insertion order. MarkerCollection.Store appends to this list directly
        /// so that it can move markers without raising events.
        /// </summary>
        internal System.Collections.Generic.List<Marker> _Values = new System.Collections.Generic.List<Marker>();
        protected internal MarkerCollection _Parent;
        protected RiskSolver.Globals.MarkerLocation _ml;
        /// <summary>
        /// Set by every add, remove, clear or marker change and cleared by Store and StoreParams;
        /// MarkerCollection.IsDirty combines these flags with OR.
        /// </summary>
        internal bool _bIsDirty;
        #endregion

        #region Events

        internal event MarkersChangeEvent ValueChanged;
        internal event MarkersChangeEvent ValueAdded;
        internal event MarkersChangeEvent ValueDeleted;
        internal event System.EventHandler Cleared;
        internal event System.EventHandler Loaded;

        #endregion

        internal Markers()
        {
        }

        internal Markers(MarkerCollection parent, RiskSolver.Globals.MarkerLocation ml)
        {
            this._Parent = parent;
            this._ml = ml;
        }

        /// <summary>
        /// Rebuilds a bucket from its saved form. s is the count written by ToString, and each
        /// marker is read separately under ISpMarker1 to ISpMarkerN from a cell, a sheet or, for
        /// any other target, the store without a target. A missing marker is reported and skipped,
        /// so the result may hold fewer markers than the count.
        /// </summary>
        public Markers(string s, object target, object mpars)
        {
            ModelChartParams m = (ModelChartParams)mpars;
            int n = int.Parse(s);
            for (int i = 0; i < n; i++)
            {
                Marker mm = null;
                if (target is Microsoft.Office.Interop.Excel.Range)
                {
                    mm = (Marker)m.GetParam((Microsoft.Office.Interop.Excel.Range)target, MarkerName(i), null, true);
                }
                else if (target is Microsoft.Office.Interop.Excel.Worksheet)
                {
                    mm = (Marker)m.GetParam((Microsoft.Office.Interop.Excel.Worksheet)target, MarkerName(i), null, true);
                }
                else
                {
                    mm = (Marker)m.GetParam(MarkerName(i), null);
                }
                if (mm == null)
                {
                    Global.ShowError("Marker number " + (i + 1).ToString() + " has been saved incorrectlly.");
                    continue;
                }
                else
                {
                    mm._Parent = this;
                    this._Values.Add(mm);
                }
            }
        }

        #region Save-Load
        /// <summary>
        /// Replaces the bucket contents with the ISpMarkers parameter at this bucket's location:
        /// the cell r, the sheet of r, or the workbook. The Unknown bucket always loads as empty,
        /// so any markers pending in it are dropped.
        /// </summary>
        internal void Load(ModelChartParams mcp, Microsoft.Office.Interop.Excel.Range r)
        {
            Markers ms = null;
            if (this._ml == RiskSolver.Globals.MarkerLocation.Range)
            {
                if (r != null)
                    ms = (Markers)mcp.GetParam(r, "ISpMarkers", new Markers(), true);
            }
            else if (this._ml == RiskSolver.Globals.MarkerLocation.Worksheet)
            {
                if (r != null)
                    ms = (Markers)mcp.GetParam(r.Worksheet, "ISpMarkers", new Markers(), true);
            }
            else if (this._ml == RiskSolver.Globals.MarkerLocation.Workbook)
            {
                ms = (Markers)mcp.GetParam("ISpMarkers", new Markers());
            }
            else
            {
                ms = new Markers();
            }
            // Nothing changes and Loaded is not raised when r was needed but is null, or when the
            // stored markers equal the current ones position by position; the existing marker
            // objects are then kept.
            if (ms == null || this.IsEqual(ms)) return;
            this._Values.Clear();
            int n = ms._Values.Count;
            for (int i = 0; i < n; i++)
            {
                // Copies are taken so this bucket never shares marker objects with the object
                // returned by GetParam.
                Marker m = new Marker(ms._Values[i]);
                m._Parent = this;
                this._Values.Add(m); // no OnValueAdded call
            }
            // Loading leaves the dirty flag as it is, so a bucket that was just loaded is not
            // written back by Store.
            this.OnLoaded();
        }

        public RiskSolver.Globals.MarkerLocation Location
        {
            get { return this._ml; }
        }
        /// <summary>
        /// Writes this bucket under ISpMarkers at its location only when it is dirty; the Worksheet
        /// case reads r.Worksheet, so r must be non-null there. An Unknown bucket writes nothing
        /// but still has its dirty flag cleared.
        /// </summary>
        internal void Store(ModelChartParams mcp, Microsoft.Office.Interop.Excel.Range r)
        {
            if (this.IsDirty)
            {
                if (this._ml == RiskSolver.Globals.MarkerLocation.Range)
                {
                    mcp.SetParam(r, "ISpMarkers", this);
                }
                else if (this._ml == RiskSolver.Globals.MarkerLocation.Worksheet)
                {
                    mcp.SetParam(r.Worksheet, "ISpMarkers", this);
                }
                else if (this._ml == RiskSolver.Globals.MarkerLocation.Workbook)
                {
                    mcp.SetParam("ISpMarkers", this);
                }
                this._bIsDirty = false;
            }
        }

        /// <summary>
        /// Saves each marker under ISpMarker1, ISpMarker2 and so on at the target: a cell, a sheet
        /// or, for any other object, the store without a target, matching the string constructor.
        /// Keys beyond the current count are left as they are.
        /// </summary>
        public void StoreParams(object mpars, object target)
        {
            ModelChartParams m = (ModelChartParams)mpars;
            int n = this.Count;
            for (int i = 0; i < n; i++)
            {
                if (target is Microsoft.Office.Interop.Excel.Range)
                {
                    m.SetParam((Microsoft.Office.Interop.Excel.Range)target, MarkerName(i), this[i]);
                }
                else if (target is Microsoft.Office.Interop.Excel.Worksheet)
                {
                    m.SetParam((Microsoft.Office.Interop.Excel.Worksheet)target, MarkerName(i), this[i]);
                }
                else
                {
                    m.SetParam(MarkerName(i), this[i]);
                }
            }
            this._bIsDirty = false;
        }

        /// <summary>
        /// Index 0 maps to ISpMarker1 and index 4 to ISpMarker5.
        /// </summary>
        private static string MarkerName(int nIndex)
        {
            return Marker._Name + (nIndex + 1).ToString();
        }

        /// <summary>
        /// Only the count is written; StoreParams saves the markers themselves.
        /// </summary>
        public override string ToString()
        {
            return this.Count.ToString();
        }

        /// <summary>
        /// Order-sensitive: the same markers in a different order count as different.
        /// </summary>
        internal bool IsEqual(Markers m)
        {
            if (this.Count != m.Count) return false;
            for (int i = this.Count - 1; i >= 0; i--)
            {
                if (!this[i].IsEqual(m[i])) return false;
            }
            return true;
        }
        #endregion

        #region Indexers
        internal RiskSolver.Globals.MarkerLocation MarkerLocation
        {
            get { return this._ml; }
        }
        internal int Count
        {
            get { return this._Values.Count; }
        }
        internal Marker this[int Index]
        {
            get
            {
                return this._Values[Index];
            }
        }
        /// <summary>
        /// Case-insensitive name lookup that scans from the end and returns null when no marker
        /// matches; spaces count here.
        /// </summary>
        internal Marker this[string Index]
        {
            get
            {
                for (int i = this._Values.Count - 1; i >= 0; i--)
                {
                    if (string.Compare(this._Values[i].Name, Index, true) == 0)
                    {
                        return this._Values[i];
                    }
                }
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Returns the first "Marker n" not yet in use, counting from 1. With "Marker 1" and
        /// "marker 2" present it returns "Marker 3", since the lookup ignores case.
        /// </summary>
        internal string NewName()
        {
            string s = "Marker ";
            int i = 1;
            while (true)
            {
                string sNew = s + i.ToString();
                if (this[sNew] == null) return sNew;
                i++;
            }
        }

        #region Collection Methods

        internal int IndexOf(Marker m)
        {
            return this._Values.IndexOf(m);
        }

        internal bool IsDirty
        {
            get { return _bIsDirty; }
        }

        /// <summary>
        /// Takes ownership by setting _Parent; the event index is the new last position.
        /// </summary>
        internal void Add(Marker marker)
        {
            marker._Parent = this;
            this._Values.Add(marker);
            this.OnValueAdded(new MarkersEventArgs(this._Values.Count - 1, marker));
        }

        internal void RemoveAt(int nIndex)
        {
            Marker m = this._Values[nIndex];
            this._Values.RemoveAt(nIndex);
            this.OnValueDeleted(new MarkersEventArgs(nIndex, m));
        }

        /// <summary>
        /// m must be in this bucket; otherwise IndexOf returns -1 and RemoveAt throws.
        /// </summary>
        internal void Remove(Marker m)
        {
            this.RemoveAt(this._Values.IndexOf(m));
        }

        internal void Clear()
        {
            this._Values.Clear();
            this.OnCleared();
        }

        #endregion

        #region events

        /// <summary>
        /// Turns a marker change into event data that carries the marker's position in this bucket.
        /// </summary>
        internal virtual void OnValueChanged(Marker m)
        {
            this.OnValueChanged(new MarkersEventArgs(this._Values.IndexOf(m), m));
        }
        /// <summary>
        /// With a parent collection the index is replaced by the marker's position in the merged
        /// list before forwarding, so listeners there receive merged-list indexes.
        /// </summary>
        protected internal virtual void OnValueChanged(MarkersEventArgs e)
        {
            this._bIsDirty = true;
            if (this._Parent != null)
            {
                this._Parent.OnValueChanged(new MarkersEventArgs(this._Parent.IndexOf(e.Marker), e.Marker));
            }
            else
            {
                if (ValueChanged != null)
                {
                    ValueChanged(this, e);
                }
            }
        }

        /// <summary>
        /// Deletion, addition and clearing only mark a bucket dirty when it has a parent;
        /// MarkerCollection raises its own events for these.
        /// </summary>
        protected internal virtual void OnValueDeleted(MarkersEventArgs e)
        {
            this._bIsDirty = true;
            if (this._Parent == null)
            {
                if (ValueDeleted != null)
                {
                    ValueDeleted(this, e);
                }
            }
        }

        protected internal virtual void OnValueAdded(MarkersEventArgs e)
        {
            this._bIsDirty = true;
            if (this._Parent == null)
            {
                if (ValueAdded != null)
                {
                    ValueAdded(this, e);
                }
            }
        }

        protected internal virtual void OnCleared()
        {
            this._bIsDirty = true;
            if (this._Parent == null)
            {
                if (Cleared != null)
                {
                    Cleared(this, new System.EventArgs());
                }
            }
        }

        /// <summary>
        /// Unlike the other notifiers, this one leaves the dirty flag unchanged.
        /// </summary>
        protected internal virtual void OnLoaded()
        {
            if (this._Parent == null)
            {
                if (Loaded != null)
                {
                    Loaded(this, new System.EventArgs());
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Owns one bucket per location plus a merged list built by Init. Count and the integer indexer
    /// read the merged list, while the name indexer searches the buckets.
    /// </summary>
    public class MarkerCollection
    {
        #region Declarations
        /// <summary>
        /// Fixed order Unknown, Range, Worksheet, Workbook; the reverse loops in Init and in the
        /// name indexer depend on this order.
        /// </summary>
        private Markers[] _markers;
        /// <summary>
        /// Merged view holding one marker per normalised name, sorted by MarkerComparer; Add
        /// appends to it until the next Init sorts it again.
        /// </summary>
        private System.Collections.Generic.List<Marker> _listMarkers = new System.Collections.Generic.List<Marker>();
        #endregion

        #region Events

        internal event MarkersChangeEvent ValueChanged;
        internal event MarkersChangeEvent ValueAdded;
        internal event MarkersChangeEvent ValueDeleted;
        internal event System.EventHandler Cleared;
        internal event System.EventHandler Loaded;

        #endregion

        internal MarkerCollection()
        {
            // Keep the locations in the order they are in the switches below!
            this._markers = new Markers[4];
            this._markers[0] = new Markers(this, RiskSolver.Globals.MarkerLocation.Unknown);
            this._markers[1] = new Markers(this, RiskSolver.Globals.MarkerLocation.Range);
            this._markers[2] = new Markers(this, RiskSolver.Globals.MarkerLocation.Worksheet);
            this._markers[3] = new Markers(this, RiskSolver.Globals.MarkerLocation.Workbook);
        }

        /// <summary>
        /// True when any bucket has unsaved changes.
        /// </summary>
        internal bool IsDirty
        {
            get
            {
                for (int i = this._markers.Length - 1; i >= 0; i--)
                {
                    if (this._markers[i].IsDirty)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Same numbering as Markers.NewName, but checked against all four buckets, so a name used
        /// at any location is skipped.
        /// </summary>
        internal string NewName()
        {
            string s = "Marker ";
            int i = 1;
            while (true)
            {
                string sNew = s + i.ToString();
                if (this[sNew] == null) return sNew;
                i++;
            }
        }
        #region Indexers
        internal int Count
        {
            get { return this._listMarkers.Count; }
        }
        internal Marker this[int Index]
        {
            get
            {
                return this._listMarkers[Index];
            }
        }
        /// <summary>
        /// Scans the buckets from Workbook down to Unknown and returns the first case-insensitive
        /// match, so a name present at several locations resolves to the Workbook marker first.
        /// </summary>
        internal Marker this[string Index]
        {
            get
            {
                for (int i = this._markers.Length - 1; i >= 0; i--)
                {
                    Marker m = this._markers[i][Index];
                    if (m != null) return m;
                }
                return null;
            }
        }
        /// <summary>
        /// Returns the bucket for a location, or null for a value that none of the four buckets
        /// holds.
        /// </summary>
        internal Markers this[RiskSolver.Globals.MarkerLocation Index]
        {
            get
            {
                for (int i = this._markers.Length - 1; i >= 0; i--)
                {
                    if (this._markers[i].MarkerLocation == Index)
                    {
                        return this._markers[i];
                    }
                }
                return null;
            }
        }
        #endregion
        /// <summary>
        /// Rebuilds the merged list. Buckets are visited from Workbook down to Unknown, and each
        /// name is lowercased with its spaces removed before it is used as a key, so a later bucket
        /// overwrites an earlier one. For example, "Marker 1" in Workbook and "marker1" in Range
        /// share the key marker1, and only the Range marker is kept. Inside one bucket the scan
        /// runs backwards, so the first of two clashing markers wins; the survivors are then sorted
        /// by MarkerComparer.
        /// </summary>
        private void Init()
        {
            this._listMarkers.Clear();
            System.Collections.Generic.Dictionary<string, Marker> d = new System.Collections.Generic.Dictionary<string, Marker>();
            for (int i = this._markers.Length - 1; i >= 0; i--)
            {
                for (int j = this._markers[i].Count - 1; j >= 0; j--)
                {
                    Marker m = this._markers[i][j];
                    System.String s = m.Name;
                    s = s.ToLower();
                    // Replace removes every space in one pass, so the loop body runs once at most.
                    while (s.IndexOf(' ') >= 0)
                    {
                        s = s.Replace(" ", "");
                    }
                    d[s] = m;
                }
            }
            System.Collections.ArrayList a = new System.Collections.ArrayList();
            a.InsertRange(0, d.Values);
            a.Sort(new MarkerComparer());
            for (int i = 0; i < a.Count; i++)
            {
                this._listMarkers.Add((Marker)a[i]);
            }
        }

        #region Save-Load
        internal void Load(ModelChartParams mcp)
        {
            this.Load(mcp, null);
        }

        /// <summary>
        /// Reloads every bucket from the stored parameters, with r giving the cell and its sheet,
        /// then rebuilds the merged list and raises Loaded even when no bucket changed. With r
        /// null, the Range and Worksheet buckets keep their contents.
        /// </summary>
        internal void Load(ModelChartParams mcp, Microsoft.Office.Interop.Excel.Range r)
        {
            for (int i = this._markers.Length - 1; i >= 0; i--)
            {
                this._markers[i].Load(mcp, r);
            }
            this.Init();
            this.OnLoaded();
        }


        /// <summary>
        /// Moves pending markers to Workbook with r null; a dirty Worksheet bucket cannot be stored
        /// through this overload, because its Store reads r.Worksheet.
        /// </summary>
        internal void Store(ModelChartParams mcp)
        {
            this.Store(mcp, RiskSolver.Globals.MarkerLocation.Workbook, null);
        }

        /// <summary>
        /// Moves every marker waiting in the Unknown bucket to mlNew, writes all dirty buckets,
        /// applies each written level and rebuilds the merged list. mcp.StopEvents stays true
        /// throughout and is reset in finally even on failure, and Loaded is raised only on
        /// success. Nothing happens when no bucket is dirty.
        /// </summary>
        internal void Store(ModelChartParams mcp, RiskSolver.Globals.MarkerLocation mlNew, Microsoft.Office.Interop.Excel.Range r)
        {
            if (this.IsDirty)
            {
                mcp.StopEvents = true;
                try
                {
                    Markers unknown = this[RiskSolver.Globals.MarkerLocation.Unknown];
                    Markers mlTo = this[mlNew];
                    // Check if any duplicate name exists
                    for (int i = 0; i < unknown.Count; i++)
                    {
                        // The first pending marker whose name already exists at mlNew, ignoring
                        // case, is removed from the collection and an exception is thrown; the
                        // other pending markers stay in Unknown and nothing is written.
                        if (mlTo[unknown[i].Name] != null)
                        {
                            string s = unknown[i].Name;
                            this.Remove(unknown[i]);
                            throw new System.ApplicationException("Duplicate name '" + s + "' in '" + mlNew.ToString() + "' location. Marker deleted!");
                        }
                    }
                    // Copy all marker here!
                    for (int i = 0; i < unknown.Count; i++)
                    {
                        // Appending to _Values directly moves the marker without raising add
                        // events, so the dirty flag has to be set by hand.
                        mlTo._bIsDirty = true;
                        Marker m = unknown[i];
                        m._Parent = mlTo;
                        mlTo._Values.Add(m);
                    }
                    // Clear the source
                    unknown.Clear();


                    // Each bucket is stored and, when mcp.CanApply allows it, applied at the
                    // matching ParamsLevel; the Unknown bucket has no level and is only stored.
                    for (int i = this._markers.Length - 1; i >= 0; i--)
                    {
                        this._markers[i].Store(mcp, r);
                        if (!mcp.CanApply)
                            continue;
                        switch (this._markers[i].Location)
                        {
                            case RiskSolver.Globals.MarkerLocation.Range:
                                mcp.Apply(ParamsLevel.Range);
                                break;
                            case RiskSolver.Globals.MarkerLocation.Worksheet:
                                mcp.Apply(ParamsLevel.Worksheet);
                                break;
                            case RiskSolver.Globals.MarkerLocation.Workbook:
                                mcp.Apply(ParamsLevel.Workbook);
                                break;
                        }
                    }
                    // The moved markers now report mlNew as their location, so the rebuilt list
                    // sorts them into that group.
                    this.Init();
                }
                finally
                {
                    mcp.StopEvents = false;
                }
                this.OnLoaded();
            }
        }
        #endregion

        #region Collection Methods

        internal int IndexOf(Marker m)
        {
            if (m == null) return -1;
            return this._listMarkers.IndexOf(m);
        }

        /// <summary>
        /// A new marker goes to the end of the merged list and into the Unknown bucket until Store
        /// gives it a location; the list is not sorted again until the next Init.
        /// </summary>
        internal void Add(Marker marker)
        {
            this._listMarkers.Add(marker);
            this[RiskSolver.Globals.MarkerLocation.Unknown].Add(marker);
            this.OnValueAdded(new MarkersEventArgs(this._listMarkers.Count - 1, marker));
        }

        /// <summary>
        /// Removes the marker from the merged list and from the first bucket, searching from
        /// Workbook down, that holds it; the event index is the merged-list position.
        /// </summary>
        internal void RemoveAt(int nIndex)
        {
            Marker m = this._listMarkers[nIndex];
            this._listMarkers.Remove(m);
            for (int i = this._markers.Length - 1; i >= 0; i--)
            {
                if (this._markers[i].IndexOf(m) >= 0)
                {
                    this._markers[i].Remove(m);
                    break;
                }
            }
            this.OnValueDeleted(new MarkersEventArgs(nIndex, m));
        }

        /// <summary>
        /// m must be in the merged list; otherwise the index -1 makes RemoveAt throw.
        /// </summary>
        internal void Remove(Marker m)
        {
            this.RemoveAt(this._listMarkers.IndexOf(m));
        }

        /// <summary>
        /// Empties the merged list and every bucket, and each bucket marks itself dirty.
        /// </summary>
        internal void Clear()
        {
            this._listMarkers.Clear();
            for (int i = this._markers.Length - 1; i >= 0; i--)
            {
                this._markers[i].Clear();
            }
            this.OnCleared();
        }
        #endregion
        #region events

        internal virtual void OnValueChanged(MarkersEventArgs e)
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, e);
            }
        }

        internal virtual void OnValueDeleted(MarkersEventArgs e)
        {
            if (ValueDeleted != null)
            {
                ValueDeleted(this, e);
            }
        }

        internal virtual void OnValueAdded(MarkersEventArgs e)
        {
            if (ValueAdded != null)
            {
                ValueAdded(this, e);
            }
        }

        internal virtual void OnCleared()
        {
            if (Cleared != null)
            {
                Cleared(this, new System.EventArgs());
            }
        }

        internal virtual void OnLoaded()
        {
            if (Loaded != null)
            {
                Loaded(this, new System.EventArgs());
            }
        }
        #endregion

        #region Marker comparer

        /// <summary>
        /// Orders markers by location value, higher first, then by name using a culture-sensitive,
        /// case-sensitive compare.
        /// </summary>
        private class MarkerComparer : IComparer
        {
            public int Compare(object x, object y)
            {
                if ((int)((Marker)x).MarkerLocation > (int)((Marker)y).MarkerLocation)
                {
                    return -1;
                }
                else if ((int)((Marker)x).MarkerLocation < (int)((Marker)y).MarkerLocation)
                {
                    return +1;
                }
                else
                {
                    return string.Compare(((Marker)x).Name, ((Marker)y).Name);
                }
            }
        }

        #endregion

    }
}
