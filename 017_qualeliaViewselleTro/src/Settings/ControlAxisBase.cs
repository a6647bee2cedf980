/*
 * Property page that shows and edits an AxisBaseSettings object for the chart's base axis. The
 * constructor stores the settings and, outside defaults mode, swaps a placeholder combo for a
 * channel tree picker. LoadProperties then copies the settings into the controls, and
 * SaveProperties copies the controls back into the same instance, so changes land on the caller's
 * object. In defaults mode no signal picker exists, signal-value mode cannot be chosen, and saving
 * also writes the settings to the registry.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using qualelia;
using qualelia.Client.View;
using qualelia.Utility;
using qualelia.View.Utility;

namespace qualelia.View.selleTro.Settings
{
	/// <summary>
	/// Property page for the base axis settings.
	/// </summary>
	internal class ControlAxisBase : System.Windows.Forms.UserControl, qualelia.View.Utility.IViewPropertyControl

	{
		#region Variables
		///<summary> Needed for Windows Form Designer support </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.CheckBox checkCenter;
		private System.Windows.Forms.GroupBox gb;
		private System.Windows.Forms.RadioButton radioModeValue;
		private System.Windows.Forms.RadioButton radioModeTime;
		private System.Windows.Forms.Label lblSignal;
		private System.Windows.Forms.Label label2;
		private FormattedNumericUpDown udManualMax;
		private FormattedNumericUpDown udManualMin;
		private System.Windows.Forms.RadioButton radioDynAuto;
		private System.Windows.Forms.RadioButton radioDynAutoInc;
		private System.Windows.Forms.RadioButton radioMan;
		private System.Windows.Forms.Label lbMin;
		private System.Windows.Forms.Label lbMax;
		private System.Windows.Forms.Panel pnlValue;
		private System.Windows.Forms.ComboBox comboAlign;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox comboNotation;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox comboPlacekeeper;
		private ChannelTreeCombobox comboValueSignal;

		/// <summary>
		/// True when the page edits the stored defaults rather than one chart; it decides whether
		/// SaveProperties writes to the registry.
		/// </summary>
		private bool showingDefaults;
        /// <summary>
        /// Shared instance: LoadProperties reads it and SaveProperties overwrites its fields in
        /// place.
        /// </summary>
        private AxisBaseSettings settings;
		#endregion

		#region Logic

        protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Constructors
		#region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlAxisBase));
            this.checkCenter = new System.Windows.Forms.CheckBox();
            this.gb = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.comboAlign = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.pnlValue = new System.Windows.Forms.Panel();
            this.comboPlacekeeper = new System.Windows.Forms.ComboBox();
            this.lblSignal = new System.Windows.Forms.Label();
            this.udManualMax = new qualelia.View.Utility.FormattedNumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.udManualMin = new qualelia.View.Utility.FormattedNumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.comboNotation = new System.Windows.Forms.ComboBox();
            this.radioDynAuto = new System.Windows.Forms.RadioButton();
            this.lbMax = new System.Windows.Forms.Label();
            this.radioDynAutoInc = new System.Windows.Forms.RadioButton();
            this.lbMin = new System.Windows.Forms.Label();
            this.radioMan = new System.Windows.Forms.RadioButton();
            this.radioModeValue = new System.Windows.Forms.RadioButton();
            this.radioModeTime = new System.Windows.Forms.RadioButton();
            this.gb.SuspendLayout();
            this.pnlValue.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udManualMax)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.udManualMin)).BeginInit();
            this.SuspendLayout();
            // 
            // checkCenter
            // 
            resources.ApplyResources(this.checkCenter, "checkCenter");
            this.checkCenter.Name = "checkCenter";
            this.checkCenter.UseVisualStyleBackColor = true;
            // 
            // gb
            // 
            resources.ApplyResources(this.gb, "gb");
            this.gb.Controls.Add(this.label3);
            this.gb.Controls.Add(this.comboAlign);
            this.gb.Controls.Add(this.label4);
            this.gb.Controls.Add(this.pnlValue);
            this.gb.Controls.Add(this.radioModeValue);
            this.gb.Controls.Add(this.radioModeTime);
            this.gb.Controls.Add(this.checkCenter);
            this.gb.Name = "gb";
            this.gb.TabStop = false;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // comboAlign
            // 
            this.comboAlign.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboAlign.FormattingEnabled = true;
            this.comboAlign.Items.AddRange(new object[] {
            resources.GetString("comboAlign.Items"),
            resources.GetString("comboAlign.Items1")});
            resources.ApplyResources(this.comboAlign, "comboAlign");
            this.comboAlign.Name = "comboAlign";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // pnlValue
            // 
            this.pnlValue.Controls.Add(this.comboPlacekeeper);
            this.pnlValue.Controls.Add(this.lblSignal);
            this.pnlValue.Controls.Add(this.udManualMax);
            this.pnlValue.Controls.Add(this.label1);
            this.pnlValue.Controls.Add(this.udManualMin);
            this.pnlValue.Controls.Add(this.label2);
            this.pnlValue.Controls.Add(this.comboNotation);
            this.pnlValue.Controls.Add(this.radioDynAuto);
            this.pnlValue.Controls.Add(this.lbMax);
            this.pnlValue.Controls.Add(this.radioDynAutoInc);
            this.pnlValue.Controls.Add(this.lbMin);
            this.pnlValue.Controls.Add(this.radioMan);
            resources.ApplyResources(this.pnlValue, "pnlValue");
            this.pnlValue.Name = "pnlValue";
            // 
            // comboPlacekeeper
            // 
            resources.ApplyResources(this.comboPlacekeeper, "comboPlacekeeper");
            this.comboPlacekeeper.FormattingEnabled = true;
            this.comboPlacekeeper.Name = "comboPlacekeeper";
            // 
            // lblSignal
            // 
            resources.ApplyResources(this.lblSignal, "lblSignal");
            this.lblSignal.Name = "lblSignal";
            // 
            // udManualMax
            // 
            resources.ApplyResources(this.udManualMax, "udManualMax");
            this.udManualMax.Name = "udManualMax";
            this.udManualMax.Notation = qualelia.View.Utility.FormattedNumericUpDown.NotationType.PowerNotation;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // udManualMin
            // 
            resources.ApplyResources(this.udManualMin, "udManualMin");
            this.udManualMin.Name = "udManualMin";
            this.udManualMin.Notation = qualelia.View.Utility.FormattedNumericUpDown.NotationType.PowerNotation;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // comboNotation
            // 
            this.comboNotation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboNotation, "comboNotation");
            this.comboNotation.Items.AddRange(new object[] {
            resources.GetString("comboNotation.Items"),
            resources.GetString("comboNotation.Items1"),
            resources.GetString("comboNotation.Items2")});
            this.comboNotation.Name = "comboNotation";
            // 
            // radioDynAuto
            // 
            resources.ApplyResources(this.radioDynAuto, "radioDynAuto");
            this.radioDynAuto.Name = "radioDynAuto";
            // 
            // lbMax
            // 
            resources.ApplyResources(this.lbMax, "lbMax");
            this.lbMax.Name = "lbMax";
            // 
            // radioDynAutoInc
            // 
            resources.ApplyResources(this.radioDynAutoInc, "radioDynAutoInc");
            this.radioDynAutoInc.Name = "radioDynAutoInc";
            // 
            // lbMin
            // 
            resources.ApplyResources(this.lbMin, "lbMin");
            this.lbMin.Name = "lbMin";
            // 
            // radioMan
            // 
            resources.ApplyResources(this.radioMan, "radioMan");
            this.radioMan.Name = "radioMan";
            // 
            // radioModeValue
            // 
            resources.ApplyResources(this.radioModeValue, "radioModeValue");
            this.radioModeValue.Name = "radioModeValue";
            this.radioModeValue.TabStop = true;
            this.radioModeValue.UseVisualStyleBackColor = true;
            // 
            // radioModeTime
            // 
            resources.ApplyResources(this.radioModeTime, "radioModeTime");
            this.radioModeTime.Name = "radioModeTime";
            this.radioModeTime.TabStop = true;
            this.radioModeTime.UseVisualStyleBackColor = true;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gb);
            this.Name = "ControlAxisBase";
            this.gb.ResumeLayout(false);
            this.gb.PerformLayout();
            this.pnlValue.ResumeLayout(false);
            this.pnlValue.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udManualMax)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.udManualMin)).EndInit();
            this.ResumeLayout(false);
        }
		#endregion
		#endregion

		public ControlAxisBase(bool showingDefaults, AxisBaseSettings settings,
			IViewHost host)
		{
			InitializeComponent();
			
			// The picker is built in code after InitializeComponent so it can take the
			// placeholder's bounds and tab index; the placeholder is then removed and disposed.
			if (!showingDefaults)
			{
				comboValueSignal = new ChannelTreeCombobox((host as IViewHost2));

				comboValueSignal.TabIndex = comboPlacekeeper.TabIndex;
				comboValueSignal.Bounds = comboPlacekeeper.Bounds;

				comboPlacekeeper.Parent.Controls.Add(comboValueSignal);
				comboPlacekeeper.Parent.Controls.Remove(comboPlacekeeper);
				comboPlacekeeper.Dispose();

				comboValueSignal.Tree.Filter = ChannelTreeFilter.Measurements;
				comboValueSignal.AddSpecialNode("none", 
					qualelia.View.selleTro.Properties.Resources.None,
					qualelia.View.selleTro.Properties.Resources.remove_small);
				// Starts on the special none node; LoadProperties replaces this with the saved
				// channel.
				comboValueSignal.ChannelId = "none";
			}
			// In defaults mode comboValueSignal stays null, so load and save skip the channel and
			// these signal controls are disabled.
			lblSignal.Enabled = !showingDefaults;
			radioModeValue.Enabled = !showingDefaults;

			this.settings = settings;
			this.showingDefaults = showingDefaults;
		}
		#endregion

		#region Implicit Interfaces

		/// <summary>
		/// Loads the current settings into the controls.
		/// </summary>
		public void LoadProperties()
		{
			//General parameters:

			//center
			checkCenter.Checked = settings.timeCenter;

			//direction
			comboAlign.SelectedIndex = (int) settings.position;

			//value signal
			if (comboValueSignal != null)
			{
				// An empty channel id is shown as the none node; SaveProperties maps none back to
				// an empty string.
				comboValueSignal.ChannelId =
					settings.channelId == "" ? "none" : settings.channelId;
			}

			//notation
			comboNotation.SelectedIndex = (int) settings.valueNotation;

			//mode
			radioModeTime.Checked = settings.baseMode == AxisBaseMode.Time;
			radioModeValue.Checked = settings.baseMode == AxisBaseMode.Value;

			//manual range
			radioMan.Checked    = settings.valueMode == AxisValueMode.Manual;
			radioDynAuto.Checked    = settings.valueMode == AxisValueMode.DynAuto;
			radioDynAutoInc.Checked   = settings.valueMode == AxisValueMode.DynAutoInc;

			// Bounds are set before Value, and each value is clamped into them, so assigning Value
			// stays inside the range. The max box's lower bound is 1e-6 above Decimal.MinValue and
			// the min box's upper bound is 1e-6 below Decimal.MaxValue. For valueMin 5 and
			// valueMax 10, both pass through unchanged.
			udManualMax.Maximum = Decimal.MaxValue;
			udManualMax.Minimum = (Decimal.MinValue + 1e-6M);
			udManualMin.Maximum = Decimal.MaxValue - 1e-6M;
			udManualMin.Minimum = Decimal.MinValue;
			udManualMin.Value = Math.Min(udManualMin.Maximum, Math.Max(udManualMin.Minimum, (Decimal)settings.valueMin));
			udManualMax.Value = Math.Min(udManualMax.Maximum, Math.Max(udManualMax.Minimum, (Decimal)settings.valueMax));
		}

		public void SaveProperties()
		{
			// SelectedIndex is cast straight to the enum, so the combo item order must match the
			// Position values; comboNotation works the same way for AxisLayout.Notation.
			settings.position = (Position)comboAlign.SelectedIndex;

			// Any state other than value being checked saves Time.
			settings.baseMode = radioModeValue.Checked ?
				AxisBaseMode.Value : AxisBaseMode.Time;

			settings.timeCenter = checkCenter.Checked;

			if (comboValueSignal != null)
			{
				settings.channelId = comboValueSignal.ChannelId == "none" ? "" : comboValueSignal.ChannelId;
			}

			// If no range radio is checked, valueMode keeps its previous value.
			if (radioMan.Checked)
			{
				settings.valueMode = AxisValueMode.Manual;
			}
			else if (radioDynAuto.Checked)
			{
				settings.valueMode = AxisValueMode.DynAuto;
			}
			else if (radioDynAutoInc.Checked)
			{
				settings.valueMode = AxisValueMode.DynAutoInc;
			}
			// The manual bounds are saved whatever range mode is chosen.
			settings.valueMin = (double)udManualMin.Value;
			settings.valueMax = (double)udManualMax.Value;
			settings.valueNotation = (AxisLayout.Notation)comboNotation.SelectedIndex;

			// Only the defaults page persists to the registry; a chart page leaves the changes in
			// the settings object.
			if (showingDefaults)
			{
				settings.SaveToRegistry();
			}
		}

		/// <summary>
		/// Does nothing
		/// </summary>		
		public void CancelProperties()
		{
			//do nothing
		}

		public void CloseProperties()
		{}
		#endregion

	}
}
