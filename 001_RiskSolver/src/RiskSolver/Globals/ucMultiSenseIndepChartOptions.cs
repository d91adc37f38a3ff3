/*
 * Keeps the chart's label and number-format options in step with chart properties. LoadParams
 * reads the values through GetChartProp into the controls, and each control handler sends back the
 * one property it changed through OnChartPropChange. While controls are being filled, _bInLoad is
 * set so their change events do not echo values back. SetControls enables the decimal-places and
 * thousands-separator controls only when the selected format is Number.
 */
using System;
using System.Collections;
using RiskSolver;

namespace RiskSolver.Globals
{
	internal partial class ucMultiSenseIndepChartOptions : ucParamsBase
	{
		public ucMultiSenseIndepChartOptions()
		{
			InitializeComponent();
			if (!this.DesignMode)
			{
				_bInLoad = true;
				ArrayList lstFormats = NumberFormatDS.Data;
				for (int i = 0; i < lstFormats.Count; i++)
				{
					// The stored object becomes the item's Tag, which later code casts to
					// SettingListItem and matches by ID against NumberFormat values.
					cboNumFormat.ItemsEx.Add(lstFormats[i].ToString(), -1, lstFormats[i]);
				}
				cboNumFormat.SelectedIndex = 0;
				reqScaleMin.InitialValue = Double.NegativeInfinity.ToString();
				reqScaleMax.InitialValue = Double.PositiveInfinity.ToString();
				SetControls();
				_bInLoad = false;
			}
		}

		/// <summary>
		/// Stays false until LoadParams has run once with bImmediate true; until then,
		/// non-immediate loads are skipped.
		/// </summary>
		bool _bFirstInit = false;

		private void cboAxisType_SelectedIndexChanged(object sender, EventArgs e)
		{
		}

		private void SelectNumFormat(NumberFormat nf)
		{
			// Scanning stops at the first match from the end; if no item's ID matches, the current
			// selection is left unchanged.
			for (int i = cboNumFormat.ItemsEx.Count - 1; i >= 0; i--)
			{
				SettingListItem sli = (SettingListItem)cboNumFormat.ItemsEx[i].Tag;
				if (sli.ID == (int)nf)
				{
					cboNumFormat.SelectedIndex = i;
					return;
				}
			}
		}

		public override void LoadParams(bool bImmediate)
		{
			if ((!_bFirstInit) && (!bImmediate))
				return;

			_bInLoad = true;

			txtChartTitle.Text = (string)this.GetChartProp("CAxLab");
			SelectNumFormat((NumberFormat)this.GetChartProp("CAxNFor"));
			// The value must fall within the 0 to 30 range set on nudDecPlaces.
			nudDecPlaces.Value = (int)this.GetChartProp("CAxDPla");
			chkThousandsSep.Checked = (bool)this.GetChartProp("CAxThS");
			txtAxisTitle.Text = (string)this.GetChartProp("CRAxLa");

			// Needed because cboNumFormat_SelectedIndexChanged returns early during load, so
			// enabling is not refreshed there.
			SetControls();

			_bInLoad = false;

			this._bFirstInit = true;
		}

		private void cboNumFormat_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (_bInLoad) return;

			if (cboNumFormat.SelectedIndex >= 0)
			{
			    // For example, choosing Number enables all three controls, and any other format
			    // disables them.
			    lblDecPlaces.Enabled = nudDecPlaces.Enabled = chkThousandsSep.Enabled =
			        ((SettingListItem)cboNumFormat.ItemsEx[cboNumFormat.SelectedIndex].Tag).ID == (int)NumberFormat.Number;
			}
			else
			{
            lblDecPlaces.Enabled = nudDecPlaces.Enabled = chkThousandsSep.Enabled = false;
			}

			OnChartPropChange(new ChartPropChangeData("CAxNFor", (NumberFormat)((SettingListItem)cboNumFormat.ItemsEx[cboNumFormat.SelectedIndex].Tag).ID));
		}

		private void chkThousandsSep_CheckedChanged(object sender, EventArgs e)
		{
			if (_bInLoad) return;

			OnChartPropChange(new ChartPropChangeData("CAxThS", chkThousandsSep.Checked));
		}

		private void nudDecPlaces_ValueChanged(object sender, EventArgs e)
		{
			if (_bInLoad) return;

			OnChartPropChange(new ChartPropChangeData("CAxDPla", (int)nudDecPlaces.Value));
		}

		private void SetControls()
		{
			if (cboNumFormat.SelectedIndex >= 0)
			{
			    lblDecPlaces.Enabled = nudDecPlaces.Enabled = chkThousandsSep.Enabled =
			        ((SettingListItem)cboNumFormat.ItemsEx[cboNumFormat.SelectedIndex].Tag).ID == (int)NumberFormat.Number;
			}
			else
			{
            lblDecPlaces.Enabled = nudDecPlaces.Enabled = chkThousandsSep.Enabled = false;
			}
		}

		private void txtAxisLabel_TextChanged(object sender, EventArgs e)
		{
			if (_bInLoad) return;

			OnChartPropChange(new ChartPropChangeData("CAxLab", txtChartTitle.Text));
		}

		private void txtScaleMin_Validated(object sender, EventArgs e)
		{

		}

		private void txtScaleMax_Validated(object sender, EventArgs e)
		{

		}

		private void txtRightAxis_TextChanged(object sender, EventArgs e)
		{
			if (_bInLoad) return;

			OnChartPropChange(new ChartPropChangeData("CRAxLa", txtAxisTitle.Text));
		}

		private void chkFixYValues_CheckedChanged(object sender, EventArgs e)
		{

		}
	}
}
