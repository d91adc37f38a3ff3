/*
 * Wraps the engine's function editing dialog, exposing its window handle, position and size,
 * background colour, and the left side, right side and relation it holds. Both constructors create
 * a DialogStateChanged helper. Create assigns that helper to the engine's Callback property once
 * the dialog has been created, so the engine can call back into it. The helper's StateChanged
 * forwards to OnStateChanged, which raises this class's StateChanged event.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;


namespace RiskSolver.RSE
{
    internal class FunctionDialog : RSEObject
    {
        /// <summary>
        /// Kept in a field so the same helper instance is assigned as Callback and stays referenced
        /// for as long as the dialog object lives.
        /// </summary>
        DialogStateChanged _dlgStateChanged;
        internal event StateChangedEvent StateChanged;
        #region Constructor
        /// <summary>
        /// The parameterless form asks Global.ResourceLocator to create the underlying dialog
        /// object.
        /// </summary>
        internal FunctionDialog()
            : base(Global.ResourceLocator.CreateFunctionDialogObject())
        {
            _dlgStateChanged = new DialogStateChanged(this);
        }
        internal FunctionDialog(object comClass)
            : base(comClass)
        {
            _dlgStateChanged = new DialogStateChanged(this);
        }
        #endregion

        internal IntPtr Handle
        {
            get
            {
                return new IntPtr((int)GetProperty("Handle"));
            }
        }
        internal int Width
        {
            get
            {
                return (int)GetProperty("Width");
            }
        }
        internal int Height
        {
            get
            {
                return (int)GetProperty("Height");
            }
        }
        internal int X
        {
            get
            {
                return (int)GetProperty("X");
            }
        }
        internal int Y
        {
            get
            {
                return (int)GetProperty("Y");
            }
        }

        internal void SetLocation(int X, int Y)
        {
            Procedure("SetLocation", X, Y);
        }
        internal void SetSize(int W, int H)
        {
            Procedure("SetSize", W, H);
        }

        internal void Create(IntPtr Parent, bool Objective)
        {
            Procedure("Create", Parent.ToInt32(), Objective);
            // The callback is assigned only after the engine's Create call returns, so it is
            // registered on the dialog that was just created.
            Callback = _dlgStateChanged;
        }

        internal Color BkColor
        {
            get
            {
                return ColorTranslator.FromWin32((int)GetProperty("BkColor"));
            }
            set
            {
                // Red goes in the low byte, green in the next and blue in the third, with the top
                // byte zero; for example R=255, G=128, B=0 gives 255 | 32768 = 33023 (0x0080FF).
                SetProperty("BkColor", value.R | (value.G << 8) | (value.B << 16));
            }
        }
        internal bool Chartable
        {
            get
            {
                return (bool)GetProperty("Chartable");
            }
        }
        internal bool Changed
        {
            get
            {
                return (bool)GetProperty("Changed");
            }
            set
            {
                SetProperty("Changed", value);
            }
        }
        internal string LHS
        {
            get
            {
                return (string)GetProperty("LHS");
            }
        }
        internal string RHS
        {
            get
            {
                return (string)GetProperty("RHS");
            }
        }
        internal int Relation
        {
            get
            {
                return (int)GetProperty("Relation");
            }
        }
        internal object Callback
        {
            get
            {
                return GetProperty("Callback");
            }
            set
            {
                SetProperty("Callback", value);
            }
        }

        internal virtual void OnStateChanged(EventArgs e)
        {
            // Does nothing when no handler is subscribed.
            if (StateChanged != null)
                StateChanged(new EventArgs());
        }

        internal void Save()
        {
            Procedure("Save");
        }
    }

    /*
     * Define a helper object which provides a callback to the Dialog class.
     * We instantiate this as a separate object, which is user visible so
     * it can be passed to callers.
     */
    [ComVisible(true)]
    public class DialogStateChanged
    {
        /// <summary>
        /// The dialog this helper forwards engine notifications to.
        /// </summary>
        private FunctionDialog _Parent;
        /// <summary>
        /// The parameter is typed object but is cast to FunctionDialog, so any other type throws
        /// InvalidCastException.
        /// </summary>
        public DialogStateChanged(object parent)
        {
            _Parent = (FunctionDialog)parent;
        }
        public void StateChanged()
        {
            // Each call from the engine raises the parent dialog's StateChanged event.
            _Parent.OnStateChanged(new EventArgs());
        }
    }
}
