/*
 * Tree view that keeps its own set of selected nodes and shows them by recolouring the nodes, not
 * through the built-in single selection. OnBeforeSelect reads the modifier keys: Ctrl adds a node,
 * Shift selects a range in display order, and a plain selection replaces the set. The set is a
 * dictionary keyed by each node's GetHashCode value. Selected colours depend on whether the
 * control has focus, so gaining or losing focus recolours every selected node. SelectedNodes walks
 * the whole tree to return the selection top to bottom.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;


namespace Teldazo.UI
{
	public class MultiselectionTree : System.Windows.Forms.TreeView
	{
		/// <summary>
		/// True while the control has focus. It decides between highlight colours and muted
		/// selection colours.
		/// </summary>
		bool _bActive;
		Dictionary<int, TreeNode> _selNodes = new Dictionary<int, TreeNode>();
		bool _bShiftFromEnd, _bShiftDone;

		public MultiselectionTree()
		{
			InitializeComponent();
		}

		#region GotFocus

		protected override void OnGotFocus(EventArgs e)
		{
			if (this.IsDisposed) return;
			_bActive = true;
			UpdateSelNodes();
		
			base.OnGotFocus (e);
		}
		#endregion

		#region LostFocus

		protected override void OnLostFocus(EventArgs e)
		{
			if (this.IsDisposed) return;
			_bActive = false;
			UpdateSelNodes();
			
			base.OnLostFocus (e);
		}

		#endregion

        /// <summary>
        /// Selecting a node that is already selected writes the same key again, so the set holds no
        /// duplicates.
        /// </summary>
        public void SelectNode(TreeNode tn, bool bRepaint)
        {
            _selNodes[tn.GetHashCode()] = tn;
            UpdateNode(tn, true, bRepaint);
        }

        /// <summary>
        /// Removing a node that is not in the set is harmless; its colours are still reset to the
        /// control's own colours.
        /// </summary>
        public void DeselectNode(TreeNode tn, bool bRepaint)
		{
			_selNodes.Remove(tn.GetHashCode());
			UpdateNode(tn, false, bRepaint);
		}

		public bool IsNodeSelected(TreeNode tn)
		{
			return _selNodes.ContainsKey(tn.GetHashCode());
		}

		/// <summary>
		/// Recolours every selected node for the current focus state, then requests one repaint for
		/// all of them.
		/// </summary>
		void UpdateSelNodes()
		{
			foreach(TreeNode tn in _selNodes.Values)
			{
				UpdateNode(tn, true, false);
			}
			Invalidate(false);
		}

		void UpdateNode(TreeNode tn, bool bSelect, bool bRepaint)
		{
			Color bgColor, fgColor;
			if (bSelect)
			{
				// With focus, a selected node uses Highlight on HighlightText; without focus, it
				// uses the Control colour behind the normal ForeColor.
				bgColor = _bActive ? SystemColors.Highlight : SystemColors.Control;
				fgColor = _bActive ? SystemColors.HighlightText : this.ForeColor;
			}
			else
			{
				bgColor = this.BackColor;
				fgColor = this.ForeColor;
			}

			// Each colour is assigned only when it differs, so nodes that already match are left
			// untouched.
			if (tn.BackColor != bgColor) tn.BackColor = bgColor;
			if (tn.ForeColor != fgColor) tn.ForeColor = fgColor;

			if (bRepaint) Invalidate(false);
		}

		public void ClearSelection(bool bRepaint)
		{
			foreach(TreeNode tn in _selNodes.Values)
			{
				UpdateNode(tn, false, false);
			}
			_selNodes.Clear();

			if (bRepaint) Invalidate(false);
		}

		/// <summary>
		/// The walk is pre-order, parent before children, which matches the tree's top-to-bottom
		/// display order.
		/// </summary>
		void GetSelRecursive(TreeNode tn, ref List<TreeNode> tnList)
		{
			if (_selNodes.ContainsKey(tn.GetHashCode()))
				tnList.Add(tn);
			
			int nNodes = tn.Nodes.Count;
			for (int n = 0; n < nNodes; n++)
			{
				GetSelRecursive(tn.Nodes[n], ref tnList);
			}
		}

		// Returns a list of selected nodes sorted by display order (top to bottom)
		public List<TreeNode> SelectedNodes
		{
			get
			{
				List<TreeNode> tnList = new List<TreeNode>();
				int nNodes = Nodes.Count;
				for (int n = 0; n < nNodes; n++)
				{
					GetSelRecursive(Nodes[n], ref tnList);
				}
				return tnList;
			}
		}

		// Recursive function to select tree nodes between a current and end node
		// Since multi-selection is usually visible to the user, we only mark them selected
		// rather than using TreeNode.Select();
		// bSelect is a state-variable passed by ref which is automatically updated when current node is end node
		protected void RecursiveShiftSelect(TreeNode tnCurrent, TreeNode tnEnd, ref bool bSelect)
		{
			// The range starts at the first node in pre-order that is already selected or is the
			// end node, and runs to the other one; nodes outside it are deselected. Example: roots
			// A–E with B selected and a Shift-click on D: A is deselected, B, C and D are
			// selected, and E is deselected.
			bool bWasSelected = _selNodes.ContainsKey(tnCurrent.GetHashCode());
			if (!bSelect && !_bShiftDone && (bWasSelected || (tnCurrent == tnEnd)))
			{
				bSelect = true;
				_bShiftFromEnd = !bWasSelected && SelectedNodes.Count > 0;
			}
			
			if (bSelect) SelectNode(tnCurrent, false);
			else DeselectNode(tnCurrent, false);

			if (_bShiftFromEnd && bSelect && bWasSelected && tnCurrent != tnEnd)
			{
				bSelect = false;
				_bShiftDone = true;
			}

			int nChild = tnCurrent.Nodes.Count;
			for(int m = 0; m < nChild; m++)
			{
				RecursiveShiftSelect(tnCurrent.Nodes[m], tnEnd, ref bSelect);
			}
			// The flag is cleared only after the end node's children are visited, so the subtree
			// of the end node is included in the range.
			if (tnCurrent == tnEnd && !_bShiftFromEnd) { bSelect = false; _bShiftDone = true; }
		}

		// Iterates through top level nodes to make multi-selection
		protected void ShiftSelect(TreeNode tnEnd)
		{
			// All roots share one flag, so a range can span several top-level branches.
			int nPgroups = Nodes.Count;
					
			bool bSelect = false;
			_bShiftFromEnd = false;
			_bShiftDone = false;
			for (int n = 0; n < nPgroups; n++)
			{
				RecursiveShiftSelect(Nodes[n], tnEnd, ref bSelect);
			}
		}

        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            if (IsDisposed)
                return;

            // Ctrl only adds; Ctrl on a node that is already selected leaves it selected.
            if ((Control.ModifierKeys & Keys.Control) != 0)
            {
                if (!IsNodeSelected(e.Node))
                {
                    SelectNode(e.Node, true);
                }
            }
            else if ((Control.ModifierKeys & Keys.Shift) != 0)
            {
                ShiftSelect(e.Node);
            }
            else
            {
                // A plain selection empties the set, selects just this node and repaints once.
                ClearSelection(false);
                SelectNode(e.Node, false);
                Invalidate(false);
            }

            // The base call raises BeforeSelect, and the built-in selection still goes ahead
            // unless a handler cancels it.
            base.OnBeforeSelect(e);
        }
        #region Windows Form Designer generated code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
