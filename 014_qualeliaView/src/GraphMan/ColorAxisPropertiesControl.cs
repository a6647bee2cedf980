/*
 * Preferences page for a color axis: display mode, scale mode, manual tick settings and the color
 * list. LoadDatasource must run first; it binds either a stand-alone preferences object or a live
 * axis plus its config, fills the controls and builds a color list editor over a clone of the
 * configured list. SaveDatasource writes the controls back into that same config object, can copy
 * it into global Preferences, and switches a live axis to manual scale. ValidateData checks that
 * positioned colors map as declared on a live axis and warns the user. The manual scale radio
 * button gates the map-colors button and the manual grid panel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using qualelia;
using qualelia.View.Common;
using qualelia.Client.View;

namespace qualelia.View.GraphMan
{
	internal class ColorAxisPropertiesControl : System.Windows.Forms.UserControl, IViewPropertiesValidateNode
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cbDisplayMode;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.RadioButton rbAutoscale;
		private System.Windows.Forms.RadioButton rbManualscale;
		private System.Windows.Forms.TextBox tbMin;
		private System.Windows.Forms.TextBox tbMax;
		private System.Windows.Forms.RadioButton rbDynAutoscale;
		private System.Windows.Forms.RadioButton rbDynAutoIncrOnly;
		private System.Windows.Forms.Label lbMin;
		private System.Windows.Forms.Label lbMax;
		private System.Windows.Forms.Panel pnlColors;
		private System.Windows.Forms.Label lbColors;
		private System.Windows.Forms.Button btMapColors;
		private System.Windows.Forms.Panel pnlManualGrid;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.CheckBox ckUseManual;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox tbManualMajor;
		private System.Windows.Forms.TextBox tbManualRef;
		private System.Windows.Forms.NumericUpDown spManualMinor;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// True when editing global defaults; then there is no live axis, and the manual min/max
		/// controls are hidden.
		/// </summary>
		private bool bPreferences;
		/// <summary>
		/// Null in preferences mode; prefAxis is the object every save writes to.
		/// </summary>
		private ColorAxis yAxis;
		private PrefColorAxis prefAxis;
		/// <summary>
		/// Edits a clone, so list changes reach prefAxis only in SaveDatasource.
		/// </summary>
		private ColorListCtrl colorCtrl;

		/// <summary>
		/// Child pages of this node; nothing here adds to it.
		/// </summary>
		List<IViewPreferencesNode> nodes = new List<IViewPreferencesNode>();

		public ColorAxisPropertiesControl()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Combo indexes are cast to and from the DisplayMode enum, so item order must follow
			// its values.
			cbDisplayMode.Items[0] = qualelia.View.Properties.Resources.strAuto;
			cbDisplayMode.Items[1] = qualelia.View.Properties.Resources.strAlways;
			cbDisplayMode.Items[2] = qualelia.View.Properties.Resources.strNever;
			// Syncs the panel now, since CheckedChanged fires only on later changes.
			pnlManualGrid.Enabled = rbManualscale.Checked;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ColorAxisPropertiesControl));
			this.label1 = new System.Windows.Forms.Label();
			this.cbDisplayMode = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.rbAutoscale = new System.Windows.Forms.RadioButton();
			this.rbManualscale = new System.Windows.Forms.RadioButton();
			this.lbMin = new System.Windows.Forms.Label();
			this.lbMax = new System.Windows.Forms.Label();
			this.tbMin = new System.Windows.Forms.TextBox();
			this.tbMax = new System.Windows.Forms.TextBox();
			this.rbDynAutoscale = new System.Windows.Forms.RadioButton();
			this.rbDynAutoIncrOnly = new System.Windows.Forms.RadioButton();
			this.pnlColors = new System.Windows.Forms.Panel();
			this.lbColors = new System.Windows.Forms.Label();
			this.btMapColors = new System.Windows.Forms.Button();
			this.pnlManualGrid = new System.Windows.Forms.Panel();
			this.label5 = new System.Windows.Forms.Label();
			this.ckUseManual = new System.Windows.Forms.CheckBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.tbManualMajor = new System.Windows.Forms.TextBox();
			this.tbManualRef = new System.Windows.Forms.TextBox();
			this.spManualMinor = new System.Windows.Forms.NumericUpDown();
			this.pnlManualGrid.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.spManualMinor)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// cbDisplayMode
			// 
			resources.ApplyResources(this.cbDisplayMode, "cbDisplayMode");
			this.cbDisplayMode.Items.AddRange(new object[] {
            resources.GetString("cbDisplayMode.Items"),
            resources.GetString("cbDisplayMode.Items1"),
            resources.GetString("cbDisplayMode.Items2")});
			this.cbDisplayMode.Name = "cbDisplayMode";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// rbAutoscale
			// 
			resources.ApplyResources(this.rbAutoscale, "rbAutoscale");
			this.rbAutoscale.Name = "rbAutoscale";
			// 
			// rbManualscale
			// 
			resources.ApplyResources(this.rbManualscale, "rbManualscale");
			this.rbManualscale.Name = "rbManualscale";
			this.rbManualscale.CheckedChanged += new System.EventHandler(this.rbManualscale_CheckedChanged);
			// 
			// lbMin
			// 
			resources.ApplyResources(this.lbMin, "lbMin");
			this.lbMin.Name = "lbMin";
			// 
			// lbMax
			// 
			resources.ApplyResources(this.lbMax, "lbMax");
			this.lbMax.Name = "lbMax";
			// 
			// tbMin
			// 
			resources.ApplyResources(this.tbMin, "tbMin");
			this.tbMin.Name = "tbMin";
			// 
			// tbMax
			// 
			resources.ApplyResources(this.tbMax, "tbMax");
			this.tbMax.Name = "tbMax";
			// 
			// rbDynAutoscale
			// 
			resources.ApplyResources(this.rbDynAutoscale, "rbDynAutoscale");
			this.rbDynAutoscale.Name = "rbDynAutoscale";
			// 
			// rbDynAutoIncrOnly
			// 
			resources.ApplyResources(this.rbDynAutoIncrOnly, "rbDynAutoIncrOnly");
			this.rbDynAutoIncrOnly.Name = "rbDynAutoIncrOnly";
			// 
			// pnlColors
			// 
			resources.ApplyResources(this.pnlColors, "pnlColors");
			this.pnlColors.Name = "pnlColors";
			// 
			// lbColors
			// 
			resources.ApplyResources(this.lbColors, "lbColors");
			this.lbColors.Name = "lbColors";
			// 
			// btMapColors
			// 
			resources.ApplyResources(this.btMapColors, "btMapColors");
			this.btMapColors.Name = "btMapColors";
			this.btMapColors.UseVisualStyleBackColor = true;
			this.btMapColors.Click += new System.EventHandler(this.btMapColors_Click);
			// 
			// pnlManualGrid
			// 
			this.pnlManualGrid.Controls.Add(this.label5);
			this.pnlManualGrid.Controls.Add(this.ckUseManual);
			this.pnlManualGrid.Controls.Add(this.label4);
			this.pnlManualGrid.Controls.Add(this.label3);
			this.pnlManualGrid.Controls.Add(this.tbManualMajor);
			this.pnlManualGrid.Controls.Add(this.tbManualRef);
			this.pnlManualGrid.Controls.Add(this.spManualMinor);
			resources.ApplyResources(this.pnlManualGrid, "pnlManualGrid");
			this.pnlManualGrid.Name = "pnlManualGrid";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// ckUseManual
			// 
			resources.ApplyResources(this.ckUseManual, "ckUseManual");
			this.ckUseManual.Name = "ckUseManual";
			this.ckUseManual.UseVisualStyleBackColor = true;
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// tbManualMajor
			// 
			resources.ApplyResources(this.tbManualMajor, "tbManualMajor");
			this.tbManualMajor.Name = "tbManualMajor";
			// 
			// tbManualRef
			// 
			resources.ApplyResources(this.tbManualRef, "tbManualRef");
			this.tbManualRef.Name = "tbManualRef";
			// 
			// spManualMinor
			// 
			resources.ApplyResources(this.spManualMinor, "spManualMinor");
			this.spManualMinor.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            0});
			this.spManualMinor.Name = "spManualMinor";
			// 
			// ColorAxisPropertiesControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.btMapColors);
			this.Controls.Add(this.pnlColors);
			this.Controls.Add(this.lbColors);
			this.Controls.Add(this.tbMin);
			this.Controls.Add(this.rbDynAutoIncrOnly);
			this.Controls.Add(this.rbDynAutoscale);
			this.Controls.Add(this.tbMax);
			this.Controls.Add(this.lbMax);
			this.Controls.Add(this.lbMin);
			this.Controls.Add(this.rbManualscale);
			this.Controls.Add(this.rbAutoscale);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.cbDisplayMode);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pnlManualGrid);
			this.Name = "ColorAxisPropertiesControl";
			this.pnlManualGrid.ResumeLayout(false);
			this.pnlManualGrid.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.spManualMinor)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		public void LoadDatasource(object datasource, bool bPreferences)
		{
			this.bPreferences = bPreferences;
			if (bPreferences)
			{
				this.yAxis = null;
				this.prefAxis = datasource as PrefColorAxis;
			}
			else
			{
				this.yAxis = datasource as ColorAxis;
				this.prefAxis = this.yAxis.Config as PrefColorAxis;
			}

			// The enum's numeric value selects the combo item.
			cbDisplayMode.SelectedIndex = (int)prefAxis.DisplayMode;
			rbAutoscale.Checked = (prefAxis.ScaleMode == ScaleModeEnum.Auto);
			rbDynAutoscale.Checked = (prefAxis.ScaleMode == ScaleModeEnum.DynamicAuto);
			rbDynAutoIncrOnly.Checked = (prefAxis.ScaleMode == ScaleModeEnum.DynamicAutoIncrOnly);

			ckUseManual.Checked = prefAxis.UseManualTicks;
			tbManualRef.Text = prefAxis.ManualTickReference.ToString();
			tbManualMajor.Text = prefAxis.ManualTickMajorStep.ToString();
			// Clamped to the spinner range; the designer sets a maximum of 20, so a stored 25
			// shows as 20.
			spManualMinor.Value = Math.Min(spManualMinor.Maximum, Math.Max(spManualMinor.Minimum, prefAxis.ManualTickNrMinor));

			colorCtrl = new ColorListCtrl(prefAxis.ColorList.Clone());
			colorCtrl.Dock = DockStyle.Fill;
			pnlColors.Controls.Add(colorCtrl);
			lbColors.Visible = true;
			pnlColors.Visible = true;

			if (bPreferences)
			{
                // The panel is enabled explicitly because CheckedChanged does not fire when the
                // button was already unchecked.
                rbManualscale.Checked = false;
				rbManualscale.Visible = false;
				tbMin.Visible = false;
				tbMax.Visible = false;
				lbMin.Visible = false;
				lbMax.Visible = false;
				btMapColors.Visible = false;
				pnlManualGrid.Enabled = true;
			}
			else
			{
				// When the value changes, this fires rbManualscale_CheckedChanged, which now sees
				// colorCtrl and sets UsePositions.
				rbManualscale.Checked = (prefAxis.ScaleMode == ScaleModeEnum.Manual);
				// The axis keeps the manual scale as a ScaleDouble, with X as minimum and Y as
				// maximum.
				ScaleDouble scale = yAxis.ManualScale as ScaleDouble;
				tbMin.Text = scale.X.ToString();
				tbMax.Text = scale.Y.ToString();
				btMapColors.Enabled = rbManualscale.Checked;
				colorCtrl.SetRange(colorCtrl.List.Min, colorCtrl.List.Max);
			}
		}

		/// <summary>
		/// Radio buttons are tested in order; if none is checked, the mode falls through to
		/// DynamicAutoIncrOnly.
		/// </summary>
		public void SaveDatasource(bool bApplyToPreferences)
		{
			prefAxis.DisplayMode = (ScientificMode)cbDisplayMode.SelectedIndex;
			if (rbAutoscale.Checked)
				prefAxis.ScaleMode = ScaleModeEnum.Auto;
			else if (rbManualscale.Checked)
				prefAxis.ScaleMode = ScaleModeEnum.Manual;
			else if (rbDynAutoscale.Checked)
				prefAxis.ScaleMode = ScaleModeEnum.DynamicAuto;
			else
				prefAxis.ScaleMode = ScaleModeEnum.DynamicAutoIncrOnly;

			prefAxis.UseManualTicks = ckUseManual.Checked;

			// Text that fails to parse leaves the stored value unchanged.
			double x;
			if (double.TryParse(tbManualRef.Text, out x))
				prefAxis.ManualTickReference = x;
			if (double.TryParse(tbManualMajor.Text, out x))
			{
				// A zero or negative major step becomes 1, so "-5" is saved as 1.
				if (x <= 0)
					x = 1;
                prefAxis.ManualTickMajorStep = x;
			}
			prefAxis.ManualTickNrMinor = Convert.ToInt32(spManualMinor.Value);

			if (colorCtrl != null)
				prefAxis.ColorList = colorCtrl.List;
			
			// The min and max boxes are read only with a live axis and go into the default values
			// of the manual scale settings.
			if (yAxis != null)
			{
				if(double.TryParse(tbMin.Text, out x))
					prefAxis.ManualScaleMin.DefaultValue = x;
				if(double.TryParse(tbMax.Text, out x))
					prefAxis.ManualScaleMax.DefaultValue = x;
			}

			// The global copy is a clone, so later edits to this axis config do not alter the
			// defaults.
			if (bApplyToPreferences && !bPreferences)
			{
				Preferences.ColorAxis = (PrefColorAxis)prefAxis.Clone();
			}

			// Runs after the config is updated, so the axis picks up the saved values.
			if (yAxis != null && prefAxis.ScaleMode == ScaleModeEnum.Manual)
			{
				yAxis.EnableManualScale();
			}
		}

		/// <summary>
		/// Returns true when there is no live axis or positions are unused. Each position inside
		/// the axis range becomes a relative position, e.g. X=0, Y=100, position 25 gives 0.25;
		/// when the axis color there differs from the declared one, the zone is reported.
		/// </summary>
		public bool ValidateData()
		{
			if (yAxis == null || !yAxis.ColorList.UsePositions)
				return true;

			List<int> invalidZones = new List<int>();
			ColorList list = yAxis.ColorList;

			double xBegin = yAxis.X;
			double xEnd = yAxis.Y;
			double length = xEnd - xBegin;
			
			for (int p = 0; p < list.Positions.Count; p++)
			{
				if (list.Positions[p] >= xBegin && list.Positions[p] <= xEnd)
				{
					double relpos = (list.Positions[p] - xBegin)/length;
					int value = yAxis.GetColor(relpos);
					if (value != list.Colors[p])
						invalidZones.Add(p);
				}

			}

			if (invalidZones.Count > 0)
			{
				System.Text.StringBuilder builder = new System.Text.StringBuilder();
				// The intro gets the color count and the zone width, the axis length divided by
				// that count.
				builder.AppendFormat(qualelia.View.Properties.Resources.ColorValidateIntro + "\r\n", yAxis.GetNrColors(), length/yAxis.GetNrColors());
				foreach (int z in invalidZones)
				{
					// The last position is skipped because no following position closes its zone.
					if (z < list.Positions.Count - 1)
						builder.AppendFormat(qualelia.View.Properties.Resources.ColorValidateZones + "\r\n", list.Positions[z], list.Positions[z+1]);
				}
				builder.Append(qualelia.View.Properties.Resources.ColorValidateEnd);

				// Answering Yes makes validation fail, so the caller keeps the page open.
				if (MessageBox.Show(builder.ToString(), lbColors.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
				{
					return false;
				}
			}
			return true;
		}

		#region IViewPreferencesNode Members

		public string NodeName
		{
			get
			{
				return qualelia.View.Properties.Resources.Recorder_ColorAxis;
			}
		}

		public System.Drawing.Image NodeImage
		{
			get
			{
				return Preferences.ImageList.Images[8];
			}
		}

		public Control PreferencesControl
		{
			get
			{
				return this;
			}
		}

		public List<IViewPreferencesNode> Nodes
		{
			get
			{
				return nodes;
			}
		}
		#endregion

		/// <summary>
		/// Without a color editor, mapping is disabled; in preferences mode the grid panel stays
		/// enabled.
		/// </summary>
		private void rbManualscale_CheckedChanged(object sender, EventArgs e)
		{
			if (colorCtrl != null)
			{
				colorCtrl.UsePositions = rbManualscale.Checked;
				btMapColors.Enabled = rbManualscale.Checked;
			}
			else
				btMapColors.Enabled = false;
			pnlManualGrid.Enabled = this.bPreferences || rbManualscale.Checked;
		}

		/// <summary>
		/// Invalid min or max text is ignored silently; otherwise the color editor is rescaled to
		/// that range.
		/// </summary>
		private void btMapColors_Click(object sender, EventArgs e)
		{
			if (colorCtrl == null)
				return;
			float min;
			if (!float.TryParse(tbMin.Text, out min))
				return;
			float max;
			if (!float.TryParse(tbMax.Text, out max))
				return;
			colorCtrl.SetRange(min, max);
		}
	}
}
