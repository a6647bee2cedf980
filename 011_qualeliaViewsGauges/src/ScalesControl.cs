/*
 * Binds a tabbed form to one gauge scale and edits it live. Setting NamedElement stores the
 * element as circular, linear and base scale, whichever casts succeed. It then fills every control
 * from the scale while the init flag is raised, and shows the location group that matches the
 * scale kind. After loading, each change or click handler returns early if init is set. Otherwise
 * it copies the current control values straight onto the stored scale, its label style or its tick
 * marks. Shared properties go through b, and kind-specific ones check c and l, so handlers that
 * write through b assume a scale was assigned first.
 */
using System;
using System.Windows.Forms;
using Dundas.Gauges.WinControl;
using System.Drawing;
using qualelia.View.Utility;

namespace qualelia.Views.Gauges
{
	/// <summary>
	/// A user control to draw linear or circular scales.
	/// Used for editing.
	/// </summary>
	public class ScalesControl : System.Windows.Forms.UserControl
	{
		
		/// <summary>
		/// Initializes the control so, that suitable scales are shown
		/// </summary>
		public NamedElement NamedElement
		{
			set
			{
				// Each cast yields null when the element is not of that type. A circular scale
				// sets c and b, a linear scale sets l and b, and any other element leaves all
				// three null, so only the visibility reset below has an effect.
				c = value as CircularScale;
				l = value as LinearScale;
				b = value as ScaleBase;//CircularScale, LinearScale

				// Raised so that the ValueChanged, CheckedChanged and SelectedIndexChanged events
				// fired by the assignments below return at once. Without it, a half-loaded form
				// would be written back onto the scale. It is lowered only at the end of the
				// setter.
				init = true;
				// Both location groups start hidden, and at most one is shown again by the
				// circular or linear branch.
				gbLocationCircular.Visible = false;
				gbLocationLinear.Visible = false;

				if (b != null)
				{
					// NumericUpDown throws when Value falls outside its Minimum and Maximum, so
					// each scale value must lie in its box's range, e.g. -1000000 to 1000000 for
					// the range boxes.
					udRangeMin.Minimum = b.Logarithmic ? 0 : -1000000;
					this.udRangeMin.Value = (decimal)b.Minimum;
					udRangeMax.Value = (decimal)b.Maximum;

					checkRangeReverse.Checked = b.Reversed;
					checkRangeLog.Checked = b.Logarithmic;
					radioMajCustom.Enabled = !b.Logarithmic;
					radioMinCustom.Enabled = !b.Logarithmic;

					udWidth.Value  = (decimal) b.Width;
					udShadow.Value = (decimal) b.ShadowOffset;

					// The gradient type's enum value is used directly as the combo index;
					// btnAppearance_Click does the reverse cast.
					comboGradient.SelectedIndex = (int) b.FillGradientType;
					btnFillStart.SelectedColor  = b.FillColor;
					btnFillStop.SelectedColor   = b.FillGradientEndColor;
					btnBorder.SelectedColor     = b.BorderColor;

					checkTicksOnScale.Checked = b.TickMarksOnTop;
				}

				if (c != null)//is circular scale
				{
					gbLocationCircular.Visible = true;

					// Rotate and upside-down settings exist only on the circular label style, so
					// they are enabled here and disabled in the linear branch.
					checkRotateLabels.Enabled = true;
					checkUpsideDown.Enabled   = true;

					udPivotX.Value    = (decimal) c.GaugePivotPoint.X;
					udPivotY.Value    = (decimal) c.GaugePivotPoint.Y;
					udRadius.Value    = (decimal) c.Radius;
					udStartAngle.Value= (decimal) c.StartAngle;
					udSweepAngle.Value= (decimal) c.SweepAngle;

					CircularLabelStyle label = c.LabelStyle;

					// Decimals are read from the format string in the shape udLabels_Changed
					// writes. An empty string means 0; otherwise the text after the first
					// character is parsed, so "F3" gives 3.
					if (label.FormatString == "")
						udDecimals.Value = 0;				
					else
						udDecimals.Value = Int32.Parse(label.FormatString.Substring(1, label.FormatString.Length - 1));

					udOffset.Value    = (decimal) label.DistanceFromScale;
					radioCross.Checked  = (label.Placement == Placement.Cross);
					radioInside.Checked = (label.Placement == Placement.Inside);
					radioOutside.Checked= (label.Placement == Placement.Outside);

					edFont.Value = label.Font;
					udAngle.Value = (decimal) label.FontAngle;
					btnFontColor.SelectedColor = label.TextColor;

					checkUpsideDown.Checked = label.AllowUpsideDown;
					checkRotateLabels.Checked = label.RotateLabels;
					checkEndLabels.Checked = label.ShowEndLabels;
					// The adapt box is checked only for the Percent font unit;
					// LabelOptions_Changed maps it back to Percent or Default.
					checkAdaptFont.Checked = label.FontUnit == FontUnit.Percent;

					CircularMajorTickMark major = c.MajorTickMark;
					checkMajVisible.Checked = major.Visible;
					btnMajFill.SelectedColor = major.FillColor;
					btnMajBorder.SelectedColor = major.BorderColor;
					udMajWidth.Value = (decimal) major.Width;
					udMajLength.Value= (decimal) major.Length;
					udMajBorderWidth.Value = major.BorderWidth;
					udMajOffset.Value  = (decimal) major.DistanceFromScale;
					// Placement and shape are shown with the enum value as the combo index,
					// matching the casts in comboMaj_SelectedIndexChanged.
					comboMajPlace.SelectedIndex = (int) major.Placement;
					comboMajShape.SelectedIndex = (int) major.Shape;

					// A NaN interval stands for automatic spacing. The auto radio is checked and
					// the custom box is disabled. Any other value selects custom mode and shows
					// the number, e.g. an interval of 10 puts 10 in the box.
					if (Double.IsNaN(major.Interval))
					{
						radioMajAuto.Checked = true;
						radioMajCustom.Checked = false;
						udMajCustom.Enabled = false;
						// Zeroing the custom box does not reach the scale because init is still
						// set.
						udMajCustom.Value = 0;
					}
					else
					{
						radioMajAuto.Checked = false;
						radioMajCustom.Checked = true;
						udMajCustom.Enabled = true;
						udMajCustom.Value = (decimal) major.Interval;
					}

					// Minor tick marks are loaded exactly like the major ones, including the NaN
					// test for the automatic interval.
					CircularMinorTickMark minor = c.MinorTickMark;
					checkMinVisible.Checked = minor.Visible;
					btnMinFill.SelectedColor = minor.FillColor;
					btnMinBorder.SelectedColor = minor.BorderColor;
					udMinWidth.Value = (decimal) minor.Width;
					udMinLength.Value= (decimal) minor.Length;
					udMinBorderWidth.Value = minor.BorderWidth;
					udMinOffset.Value  = (decimal) minor.DistanceFromScale;
					comboMinPlace.SelectedIndex = (int) minor.Placement;
					comboMinShape.SelectedIndex = (int) minor.Shape;
					if (Double.IsNaN(minor.Interval))
					{
						radioMinAuto.Checked = true;
						radioMinCustom.Checked = false;
						udMinCustom.Enabled = false;
						udMinCustom.Value = 0;
					}
					else
					{
						radioMinAuto.Checked = false;
						radioMinCustom.Checked = true;
						udMinCustom.Enabled = true;
						udMinCustom.Value = (decimal) minor.Interval;
					}
				}

				if (l != null)
				{
					// The linear group is moved to the circular group's Top, so it fills the same
					// slot on the tab while the circular group stays hidden.
					gbLocationLinear.Visible = true;
					gbLocationLinear.Top = gbLocationCircular.Top;

					// A linear label style has no rotate or upside-down settings, so these boxes
					// are disabled and keep their current checked state.
					checkRotateLabels.Enabled = false;
					checkUpsideDown.Enabled   = false;
					udStartMargin.Value = (decimal) l.StartMargin;
					udEndmargin.Value   = (decimal) l.EndMargin;
					udPosition.Value    = (decimal) l.Position;

					// Read the same way as the circular label style, without the rotation options.
					LinearLabelStyle label = l.LabelStyle;

					if (label.FormatString == "")
						udDecimals.Value = 0;				
					else
						udDecimals.Value = Int32.Parse(label.FormatString.Substring(1, label.FormatString.Length - 1));

					udOffset.Value    = (decimal) label.DistanceFromScale;
					radioCross.Checked  = (label.Placement == Placement.Cross);
					radioInside.Checked = (label.Placement == Placement.Inside);
					radioOutside.Checked= (label.Placement == Placement.Outside);

					edFont.Value = label.Font;
					udAngle.Value = (decimal) label.FontAngle;
					btnFontColor.SelectedColor = label.TextColor;
					checkEndLabels.Checked = label.ShowEndLabels;
					checkAdaptFont.Checked = label.FontUnit == FontUnit.Percent;

					// Tick marks are loaded as in the circular branch, through the linear tick
					// mark types.
					LinearMajorTickMark major = l.MajorTickMark;
					checkMajVisible.Checked = major.Visible;
					btnMajFill.SelectedColor = major.FillColor;
					btnMajBorder.SelectedColor = major.BorderColor;
					udMajWidth.Value = (decimal) major.Width;
					udMajLength.Value= (decimal) major.Length;
					udMajBorderWidth.Value = major.BorderWidth;
					udMajOffset.Value  = (decimal) major.DistanceFromScale;
					comboMajPlace.SelectedIndex = (int) major.Placement;
					comboMajShape.SelectedIndex = (int) major.Shape;

					if (Double.IsNaN(major.Interval))
					{
						radioMajAuto.Checked = true;
						radioMajCustom.Checked = false;
						udMajCustom.Enabled = false;
						udMajCustom.Value = 0;
					}
					else
					{
						radioMajAuto.Checked = false;
						radioMajCustom.Checked = true;
						udMajCustom.Enabled = true;
						udMajCustom.Value = (decimal) major.Interval;
					}

					LinearMinorTickMark minor = l.MinorTickMark;
					checkMinVisible.Checked = minor.Visible;
					btnMinFill.SelectedColor = minor.FillColor;
					btnMinBorder.SelectedColor = minor.BorderColor;
					udMinWidth.Value = (decimal) minor.Width;
					udMinLength.Value= (decimal) minor.Length;
					udMinBorderWidth.Value = minor.BorderWidth;
					udMinOffset.Value  = (decimal) minor.DistanceFromScale;
					comboMinPlace.SelectedIndex = (int) minor.Placement;
					comboMinShape.SelectedIndex = (int) minor.Shape;
					if (Double.IsNaN(minor.Interval))
					{
						radioMinAuto.Checked = true;
						radioMinCustom.Checked = false;
						udMinCustom.Enabled = false;
						udMinCustom.Value = 0;
					}
					else
					{
						radioMinAuto.Checked = false;
						radioMinCustom.Checked = true;
						udMinCustom.Enabled = true;
						udMinCustom.Value = (decimal) minor.Interval;
					}
				}
				// Lowered last, so only edits made after loading reach the scale.
				init = false;
			}
		}

		#region Fields
		/// <summary>
		/// Font picker built in the constructor and placed where tbFont was; its ValueChanged
		/// drives LabelFont_Changed.
		/// </summary>
		private GenericValueEditor edFont;
		/// <summary>
		/// The edited element held three ways: c and l are set only for their own scale kind, and b
		/// for either. Every handler reads and writes through these fields rather than through the
		/// element.
		/// </summary>
		private CircularScale c;
		private LinearScale   l;
		private ScaleBase     b;
		/// <summary>
		/// If set to true, events are ignored.
		/// Used to prevent event call during update from widget values
		/// </summary>
		private bool init;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.CheckBox checkRangeLog;
		private System.Windows.Forms.CheckBox checkRangeReverse;
		private System.Windows.Forms.Label label25;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.GroupBox gbLocationCircular;
		private System.Windows.Forms.NumericUpDown udSweepAngle;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.NumericUpDown udStartAngle;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.NumericUpDown udRadius;
		private System.Windows.Forms.NumericUpDown udPivotY;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.NumericUpDown udPivotX;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label label8;
		private qualelia.View.Utility.ButtonColorEdit btnBorder;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.NumericUpDown udShadow;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.NumericUpDown udWidth;
		private qualelia.View.Utility.ButtonColorEdit btnFillStart;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.NumericUpDown udDecimals;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.NumericUpDown udOffset;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.RadioButton radioCross;
		private System.Windows.Forms.RadioButton radioOutside;
		private System.Windows.Forms.RadioButton radioInside;
		private System.Windows.Forms.GroupBox gbFont;
		private qualelia.View.Utility.ButtonColorEdit btnFontColor;
		private System.Windows.Forms.Label label23;
		private System.Windows.Forms.NumericUpDown udAngle;
		private System.Windows.Forms.Label label24;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.GroupBox groupBox7;
		private System.Windows.Forms.TabPage tabPage4;
		private System.Windows.Forms.TextBox tbFont;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.GroupBox groupBox5;
		private System.Windows.Forms.CheckBox checkEndLabels;
		private System.Windows.Forms.CheckBox checkAdaptFont;
		private System.Windows.Forms.CheckBox checkUpsideDown;
		private System.Windows.Forms.CheckBox checkRotateLabels;
		private System.Windows.Forms.RadioButton radioMajCustom;
		private System.Windows.Forms.RadioButton radioMajAuto;
		private System.Windows.Forms.GroupBox groupBox8;
		private System.Windows.Forms.ComboBox comboMajShape;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.CheckBox checkMajVisible;
		private System.Windows.Forms.Label label20;
		private System.Windows.Forms.NumericUpDown udMajWidth;
		private System.Windows.Forms.Label label19;
		private System.Windows.Forms.NumericUpDown udMajOffset;
		private System.Windows.Forms.Label label18;
		private System.Windows.Forms.NumericUpDown udMajLength;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.ComboBox comboMajPlace;
		private System.Windows.Forms.GroupBox groupBox9;
		private qualelia.View.Utility.ButtonColorEdit btnMajFill;
		private System.Windows.Forms.Label label22;
		private qualelia.View.Utility.ButtonColorEdit btnMajBorder;
		private System.Windows.Forms.Label label21;
		private System.Windows.Forms.Label label26;
		private System.Windows.Forms.NumericUpDown udMajBorderWidth;
		private System.Windows.Forms.GroupBox groupBox10;
		private System.Windows.Forms.Label label27;
		private System.Windows.Forms.NumericUpDown udMinBorderWidth;
		private System.Windows.Forms.Label label28;
		private qualelia.View.Utility.ButtonColorEdit btnMinBorder;
		private System.Windows.Forms.Label label29;
		private qualelia.View.Utility.ButtonColorEdit btnMinFill;
		private System.Windows.Forms.GroupBox groupBox11;
		private System.Windows.Forms.Label label30;
		private System.Windows.Forms.NumericUpDown udMinWidth;
		private System.Windows.Forms.Label label31;
		private System.Windows.Forms.NumericUpDown udMinOffset;
		private System.Windows.Forms.Label label32;
		private System.Windows.Forms.NumericUpDown udMinLength;
		private System.Windows.Forms.Label label33;
		private System.Windows.Forms.Label label34;
		private System.Windows.Forms.CheckBox checkMinVisible;
		private System.Windows.Forms.GroupBox groupBox12;
		private System.Windows.Forms.RadioButton radioMinCustom;
		private System.Windows.Forms.RadioButton radioMinAuto;
		private System.Windows.Forms.CheckBox checkTicksOnScale;
		private System.Windows.Forms.GroupBox gbLocationLinear;
		private System.Windows.Forms.NumericUpDown udPosition;
		private System.Windows.Forms.Label label36;
		private System.Windows.Forms.NumericUpDown udEndmargin;
		private System.Windows.Forms.Label label37;
		private System.Windows.Forms.NumericUpDown udStartMargin;
		private System.Windows.Forms.Label label39;
		private System.Windows.Forms.ComboBox comboMinPlace;
		private System.Windows.Forms.ComboBox comboMinShape;
		private System.Windows.Forms.Label label35;
		private System.Windows.Forms.Label label12;
		private qualelia.View.Utility.FormattedNumericUpDown udRangeMin;
		private qualelia.View.Utility.FormattedNumericUpDown udRangeMax;
		private qualelia.View.Utility.FormattedNumericUpDown udMajCustom;
		private qualelia.View.Utility.FormattedNumericUpDown udMinCustom;
		private System.Windows.Forms.Label label38;
		private qualelia.View.Utility.ButtonColorEdit btnFillStop;
		private System.Windows.Forms.ComboBox comboGradient;
		private System.Windows.Forms.Label label40;
		#endregion

		public ScalesControl():base()
		{
			InitializeComponent();

			// One ColorDialog instance is shared by all eight color buttons, so every pick goes
			// through the same dialog and its custom colors.
			ColorDialog cd = new ColorDialog();
			btnBorder.ColorDialog = cd;
			btnFillStart.ColorDialog = cd;
			btnFillStop.ColorDialog = cd;
			btnFontColor.ColorDialog = cd;
			btnMajBorder.ColorDialog = cd;
			btnMajFill.ColorDialog = cd;
			btnMinBorder.ColorDialog = cd;
			btnMinFill.ColorDialog = cd;

			// tbFont only marks the spot. Its size, anchor, location and tab index are copied to a
			// GenericValueEditor for Font values, which then replaces it in gbFont.
			edFont = new GenericValueEditor();
			edFont.EditedType = typeof(Font);
			edFont.Size = tbFont.Size;
			edFont.Anchor = tbFont.Anchor;
			edFont.Location = tbFont.Location;
			edFont.TabIndex = tbFont.TabIndex;
			edFont.ValueChanged += new EventHandler(LabelFont_Changed);
			gbFont.Controls.Remove(tbFont);
			gbFont.Controls.Add(edFont);
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Designer components are released only on an explicit dispose; the base class runs in
			// both cases.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		/// <summary>
		/// Shared by the two range boxes, the width and the shadow. It keeps Minimum below Maximum,
		/// then writes all four values onto the scale.
		/// </summary>
		private void udRangeAppearance_Changed(object sender, System.EventArgs e)
		{
			if (init) return;
			// When min is not below max and max is above min's lower bound, min becomes max - 1,
			// e.g. 50 and 50 give min 49. If max sits at that bound, max is raised to min + 1
			// instead, e.g. 0 and 0 in log mode give max 1. Assigning a box fires this handler
			// again; the nested call sees an ordered pair and writes it, and the outer call then
			// writes the same values.
			if (udRangeMin.Value>=udRangeMax.Value)
				if (udRangeMax.Value>udRangeMin.Minimum)
					udRangeMin.Value = udRangeMax.Value - 1;
				else
					udRangeMax.Value = udRangeMin.Value + 1;

			// Range values go through b, so they apply to both scale kinds.
			b.Minimum = (double) udRangeMin.Value;
			b.Maximum = (double) udRangeMax.Value;
			b.Width   = (float) udWidth.Value;
			b.ShadowOffset = (float) udShadow.Value;
		}

		/// <summary>
		/// Shared by the reverse and logarithmic boxes, so both properties are rewritten whichever
		/// box changed.
		/// </summary>
		private void checkRange_CheckedChanged(object sender, System.EventArgs e)
		{
			if (init) return;
			b.Reversed = checkRangeReverse.Checked;
			// In logarithmic mode the minimum box's lower bound becomes 0. NumericUpDown raises a
			// smaller Value up to a new Minimum, which fires udRangeAppearance_Changed and writes
			// the clipped minimum to the scale.
			udRangeMin.Minimum = checkRangeLog.Checked ? 0 : -1000000;
			// Logarithmic mode forces automatic intervals. Checking the auto radios fires the tick
			// handlers, which set both intervals to NaN, and the custom radios and boxes are
			// disabled.
			if (checkRangeLog.Checked)
			{
				radioMajAuto.Checked = true;
				radioMajCustom.Enabled = false;
				udMajCustom.Enabled = false;

				radioMinAuto.Checked = true;
				radioMinCustom.Enabled = false;
				udMinCustom.Enabled = false;
			}
			else
			{
				radioMajCustom.Enabled = true;
				radioMinCustom.Enabled = true;
			}

			// Written last, after the minimum and the intervals have been adjusted above.
			b.Logarithmic = checkRangeLog.Checked;
		}
   
		/// <summary>
		/// Shared by the three color buttons and the gradient combo, so every call rewrites the
		/// gradient type and all three colors from the controls.
		/// </summary>
		private void btnAppearance_Click(object sender, System.EventArgs e)
		{
			if (init) return;
			b.FillGradientType = (GradientType)comboGradient.SelectedIndex;
			// Gradient index 0 disables the end-color button; any other index enables it.
			btnFillStop.Enabled = (comboGradient.SelectedIndex != 0);

			b.FillGradientEndColor = btnFillStop.SelectedColor;
			b.FillColor = btnFillStart.SelectedColor;
			b.BorderColor = btnBorder.SelectedColor;
		}

		/// <summary>
		/// Writes the pivot, angles and radius of a circular scale. For a linear scale c is null
		/// and nothing happens.
		/// </summary>
		private void udCircularScale_Changed(object sender, System.EventArgs e)
		{
			if (init) return;
			if (c != null)
			{
				c.GaugePivotPoint.X = (float) udPivotX.Value;
				c.GaugePivotPoint.Y = (float) udPivotY.Value;
				c.StartAngle	= (float) udStartAngle.Value;
				c.SweepAngle	= (float) udSweepAngle.Value;
				c.Radius = (float) udRadius.Value;
			}
		}

		/// <summary>
		/// Writes position and margins only when a linear scale is loaded.
		/// </summary>
		private void udLinearScale_Changed(object sender, System.EventArgs e)
		{
			if (init) return;
			if (l != null)
			{
				l.Position = (float) udPosition.Value;
				l.StartMargin = (float) udStartMargin.Value;
				l.EndMargin = (float) udEndmargin.Value;
			}
		}
		/// <summary>
		/// Angle, offset and decimals go to whichever label style is loaded.
		/// </summary>
		private void udLabels_Changed(object sender, System.EventArgs e)
		{
			if (init) return;

			if (c != null)
			{
				CircularLabelStyle label = c.LabelStyle;
				label.FontAngle = (float) udAngle.Value;
				label.DistanceFromScale = (float) udOffset.Value;
				// 0 decimals clears the format string. Otherwise "F" plus the count forms the .NET
				// fixed-point format, e.g. 2 gives "F2", which the NamedElement setter parses back
				// to 2.
				if (udDecimals.Value == 0)
					label.FormatString = "";
				else
					label.FormatString = "F" + System.Decimal.ToInt32(udDecimals.Value);
			}

			if (l != null)
			{
				LinearLabelStyle label = l.LabelStyle;
				label.FontAngle = (float) udAngle.Value;
				label.DistanceFromScale = (float) udOffset.Value;
				if (udDecimals.Value == 0)
					label.FormatString = "";
				else
					label.FormatString = "F" + System.Decimal.ToInt32(udDecimals.Value);
			}

		}

		private void LabelOptions_Changed(object sender, System.EventArgs e)
		{
			if (init) return;
			// TickMarksOnTop lives on the base scale, so it is written for either kind before the
			// kind-specific label options.
			b.TickMarksOnTop = checkTicksOnScale.Checked;

			if (c != null)
			{
				CircularLabelStyle label = c.LabelStyle;
				label.AllowUpsideDown = checkUpsideDown.Checked;
				label.RotateLabels = checkRotateLabels.Checked;
				label.ShowEndLabels = checkEndLabels.Checked;
				label.FontUnit = checkAdaptFont.Checked ? FontUnit.Percent : FontUnit.Default;
			}

			// Only end labels and font unit apply to linear labels; the rotate and upside-down
			// boxes are ignored here.
			if (l != null)
			{
				LinearLabelStyle label = l.LabelStyle;
				label.ShowEndLabels = checkEndLabels.Checked;
				label.FontUnit = checkAdaptFont.Checked ? FontUnit.Percent : FontUnit.Default;
			}
		}

		/// <summary>
		/// Each radio fires CheckedChanged both when it is cleared and when it is set, so a switch
		/// runs this twice. The if-chain writes the radio checked at that moment and writes nothing
		/// while none is checked.
		/// </summary>
		private void LabelPlacement_Changed(object sender, System.EventArgs e)
		{
			if (init) return;
			if (c != null)
			{
				CircularLabelStyle label = c.LabelStyle;
				if (radioCross.Checked)
					label.Placement = Placement.Cross;
				else if (radioInside.Checked)
					label.Placement = Placement.Inside;
				else if (radioOutside.Checked)
					label.Placement = Placement.Outside;
			}

			if (l != null)
			{
				LinearLabelStyle label = l.LabelStyle;
				if (radioCross.Checked)
					label.Placement = Placement.Cross;
				else if (radioInside.Checked)
					label.Placement = Placement.Inside;
				else if (radioOutside.Checked)
					label.Placement = Placement.Outside;
			}
		}

		/// <summary>
		/// Bound to the font editor's ValueChanged and the font color button's Click, so font and
		/// text color are always written together.
		/// </summary>
		private void LabelFont_Changed(object sender, System.EventArgs e)
		{
			if (init) return;
			if (c != null)
			{
				CircularLabelStyle label = c.LabelStyle;
				label.Font = (Font) edFont.Value;
				label.TextColor = btnFontColor.SelectedColor;
			}

			if (l != null)
			{
				LinearLabelStyle label = l.LabelStyle;
				label.Font = (Font) edFont.Value;
				label.TextColor = btnFontColor.SelectedColor;
			}
		}

		/// <summary>
		/// Shared by the width, length, border width, offset and custom interval boxes of the major
		/// tick mark.
		/// </summary>
		private void udMajTick_Changed(object sender, System.EventArgs e)
		{
			if (init) return;
			if (c != null)
			{
				CircularMajorTickMark major = c.MajorTickMark;

				major.Width = (float) udMajWidth.Value;
				major.Length = (float) udMajLength.Value;
				// Decimal.ToInt32 truncates toward zero, e.g. 2.7 becomes 2.
				major.BorderWidth = System.Decimal.ToInt32(udMajBorderWidth.Value);
				major.DistanceFromScale = (float) udMajOffset.Value;
				// The interval is written only while the custom box is enabled, so in automatic
				// mode the NaN set by RadioMajTick_changed is kept.
				if (udMajCustom.Enabled)
					major.Interval = (double) udMajCustom.Value;
			}

			if (l != null)
			{
				LinearMajorTickMark major = l.MajorTickMark;

				major.Width = (float) udMajWidth.Value;
				major.Length = (float) udMajLength.Value;
				major.BorderWidth = System.Decimal.ToInt32(udMajBorderWidth.Value);
				major.DistanceFromScale = (float) udMajOffset.Value;
				if (udMajCustom.Enabled)
					major.Interval = (double) udMajCustom.Value;
			}
		}

		/// <summary>
		/// Also wired to the visible box, so visibility and interval mode are rewritten on any of
		/// the three changes.
		/// </summary>
		private void RadioMajTick_changed(object sender, System.EventArgs e)
		{
			if (init) return;
			// The enabled state set here is what udMajTick_Changed tests before it writes an
			// interval.
			udMajCustom.Enabled = (radioMajCustom.Checked == true);

			if (c != null)
			{
				CircularMajorTickMark major = c.MajorTickMark;
				major.Visible = checkMajVisible.Checked;
				// Auto writes NaN. Custom writes the box value, e.g. 10 from the designer's
				// initial value.
				if (radioMajAuto.Checked)
					major.Interval = Double.NaN;
				else
					major.Interval = (double) udMajCustom.Value;
			}

			if (l != null)
			{
				LinearMajorTickMark major = l.MajorTickMark;
				major.Visible = checkMajVisible.Checked;
				if (radioMajAuto.Checked)
					major.Interval = Double.NaN;
				else
					major.Interval = (double) udMajCustom.Value;
			}
		}

		/// <summary>
		/// Wired to both the fill and border buttons, so both colors are copied on every click.
		/// </summary>
		private void btnMajBorder_Click(object sender, System.EventArgs e)
		{
			if (init) return;
			if (c != null)
			{
				CircularMajorTickMark major = c.MajorTickMark;
				major.FillColor = btnMajFill.SelectedColor;
				major.BorderColor = btnMajBorder.SelectedColor;
			}

			if (l != null)
			{
				LinearMajorTickMark  major = l.MajorTickMark;
				major.FillColor = btnMajFill.SelectedColor;
				major.BorderColor = btnMajBorder.SelectedColor;
			}
		}

		/// <summary>
		/// The combo index is cast straight to Placement and MarkerStyle, so the item order in the
		/// combos has to follow the enum order.
		/// </summary>
		private void comboMaj_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (init) return;
			if (c != null)
			{
				CircularMajorTickMark major = c.MajorTickMark;
				major.Placement = (Placement) comboMajPlace.SelectedIndex;
				major.Shape = (MarkerStyle) comboMajShape.SelectedIndex;
			}

			if (l != null)
			{
				LinearMajorTickMark  major = l.MajorTickMark;
				major.Placement = (Placement) comboMajPlace.SelectedIndex;
				major.Shape = (MarkerStyle) comboMajShape.SelectedIndex;
			}
		}

		/// <summary>
		/// Same steps as udMajTick_Changed for the minor tick mark; the interval is written only
		/// while udMinCustom is enabled.
		/// </summary>
		private void udMinTick_Changed(object sender, System.EventArgs e)
		{
			if (init) return;
			if (c != null)
			{
				CircularMinorTickMark minor = c.MinorTickMark;

				minor.Width = (float) udMinWidth.Value;
				minor.Length = (float) udMinLength.Value;
				minor.BorderWidth = System.Decimal.ToInt32(udMinBorderWidth.Value);
				minor.DistanceFromScale = (float) udMinOffset.Value;
				if (udMinCustom.Enabled)
					minor.Interval = (double) udMinCustom.Value;
			}

			if (l != null)
			{
				LinearMinorTickMark minor = l.MinorTickMark;

				minor.Width = (float) udMinWidth.Value;
				minor.Length = (float) udMinLength.Value;
				minor.BorderWidth = System.Decimal.ToInt32(udMinBorderWidth.Value);
				minor.DistanceFromScale = (float) udMinOffset.Value;
				if (udMinCustom.Enabled)
					minor.Interval = (double) udMinCustom.Value;
			}
		}

		/// <summary>
		/// Mirrors RadioMajTick_changed: it sets the custom box's enabled state, then writes
		/// visibility and either NaN or the custom interval to the minor tick mark.
		/// </summary>
		private void RadioMinTick_changed(object sender, System.EventArgs e)
		{
			if (init) return;
			udMinCustom.Enabled = (radioMinCustom.Checked == true);

			if (c != null)
			{
				CircularMinorTickMark minor = c.MinorTickMark;
				minor.Visible = checkMinVisible.Checked;
				if (radioMinAuto.Checked)
					minor.Interval = Double.NaN;
				else
					minor.Interval = (double) udMinCustom.Value;
			}

			if (l != null)
			{
				LinearMinorTickMark minor = l.MinorTickMark;
				minor.Visible = checkMinVisible.Checked;
				if (radioMinAuto.Checked)
					minor.Interval = Double.NaN;
				else
					minor.Interval = (double) udMinCustom.Value;
			}
		}

		/// <summary>
		/// Wired to both minor color buttons, so fill and border colors are copied together.
		/// </summary>
		private void btnMinBorder_Click(object sender, System.EventArgs e)
		{
			if (init) return;
			if (c != null)
			{
				CircularMinorTickMark minor = c.MinorTickMark;
				minor.FillColor = btnMinFill.SelectedColor;
				minor.BorderColor = btnMinBorder.SelectedColor;
			}

			if (l != null)
			{
				LinearMinorTickMark  minor = l.MinorTickMark;
				minor.FillColor = btnMinFill.SelectedColor;
				minor.BorderColor = btnMinBorder.SelectedColor;
			}
		}

		/// <summary>
		/// Casts the minor combos' indexes to Placement and MarkerStyle, as for the major tick
		/// mark.
		/// </summary>
		private void comboMin_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (init) return;
			if (c != null)
			{
				CircularMinorTickMark major = c.MinorTickMark;
				major.Placement = (Placement) comboMinPlace.SelectedIndex;
				major.Shape = (MarkerStyle) comboMinShape.SelectedIndex;
			}

			if (l != null)
			{
				LinearMinorTickMark  major = l.MinorTickMark;
				major.Placement = (Placement) comboMinPlace.SelectedIndex;
				major.Shape = (MarkerStyle) comboMinShape.SelectedIndex;
			}
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScalesControl));
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.gbLocationLinear = new System.Windows.Forms.GroupBox();
			this.udPosition = new System.Windows.Forms.NumericUpDown();
			this.label36 = new System.Windows.Forms.Label();
			this.udEndmargin = new System.Windows.Forms.NumericUpDown();
			this.label37 = new System.Windows.Forms.Label();
			this.udStartMargin = new System.Windows.Forms.NumericUpDown();
			this.label39 = new System.Windows.Forms.Label();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.udRangeMax = new qualelia.View.Utility.FormattedNumericUpDown();
			this.udRangeMin = new qualelia.View.Utility.FormattedNumericUpDown();
			this.checkRangeLog = new System.Windows.Forms.CheckBox();
			this.checkRangeReverse = new System.Windows.Forms.CheckBox();
			this.label25 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.gbLocationCircular = new System.Windows.Forms.GroupBox();
			this.label35 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.udSweepAngle = new System.Windows.Forms.NumericUpDown();
			this.label2 = new System.Windows.Forms.Label();
			this.udStartAngle = new System.Windows.Forms.NumericUpDown();
			this.label4 = new System.Windows.Forms.Label();
			this.udRadius = new System.Windows.Forms.NumericUpDown();
			this.udPivotY = new System.Windows.Forms.NumericUpDown();
			this.label3 = new System.Windows.Forms.Label();
			this.udPivotX = new System.Windows.Forms.NumericUpDown();
			this.label9 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.comboGradient = new System.Windows.Forms.ComboBox();
			this.label40 = new System.Windows.Forms.Label();
			this.label38 = new System.Windows.Forms.Label();
			this.btnFillStop = new qualelia.View.Utility.ButtonColorEdit();
			this.label8 = new System.Windows.Forms.Label();
			this.btnBorder = new qualelia.View.Utility.ButtonColorEdit();
			this.label7 = new System.Windows.Forms.Label();
			this.udShadow = new System.Windows.Forms.NumericUpDown();
			this.label6 = new System.Windows.Forms.Label();
			this.udWidth = new System.Windows.Forms.NumericUpDown();
			this.btnFillStart = new qualelia.View.Utility.ButtonColorEdit();
			this.label5 = new System.Windows.Forms.Label();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.groupBox5 = new System.Windows.Forms.GroupBox();
			this.checkTicksOnScale = new System.Windows.Forms.CheckBox();
			this.checkUpsideDown = new System.Windows.Forms.CheckBox();
			this.checkRotateLabels = new System.Windows.Forms.CheckBox();
			this.checkEndLabels = new System.Windows.Forms.CheckBox();
			this.checkAdaptFont = new System.Windows.Forms.CheckBox();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.label14 = new System.Windows.Forms.Label();
			this.udDecimals = new System.Windows.Forms.NumericUpDown();
			this.label13 = new System.Windows.Forms.Label();
			this.udOffset = new System.Windows.Forms.NumericUpDown();
			this.label10 = new System.Windows.Forms.Label();
			this.radioCross = new System.Windows.Forms.RadioButton();
			this.radioOutside = new System.Windows.Forms.RadioButton();
			this.radioInside = new System.Windows.Forms.RadioButton();
			this.gbFont = new System.Windows.Forms.GroupBox();
			this.tbFont = new System.Windows.Forms.TextBox();
			this.label15 = new System.Windows.Forms.Label();
			this.btnFontColor = new qualelia.View.Utility.ButtonColorEdit();
			this.label23 = new System.Windows.Forms.Label();
			this.udAngle = new System.Windows.Forms.NumericUpDown();
			this.label24 = new System.Windows.Forms.Label();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.groupBox9 = new System.Windows.Forms.GroupBox();
			this.label26 = new System.Windows.Forms.Label();
			this.udMajBorderWidth = new System.Windows.Forms.NumericUpDown();
			this.label22 = new System.Windows.Forms.Label();
			this.btnMajBorder = new qualelia.View.Utility.ButtonColorEdit();
			this.label21 = new System.Windows.Forms.Label();
			this.btnMajFill = new qualelia.View.Utility.ButtonColorEdit();
			this.groupBox8 = new System.Windows.Forms.GroupBox();
			this.label20 = new System.Windows.Forms.Label();
			this.udMajWidth = new System.Windows.Forms.NumericUpDown();
			this.label19 = new System.Windows.Forms.Label();
			this.udMajOffset = new System.Windows.Forms.NumericUpDown();
			this.label18 = new System.Windows.Forms.Label();
			this.udMajLength = new System.Windows.Forms.NumericUpDown();
			this.label17 = new System.Windows.Forms.Label();
			this.comboMajPlace = new System.Windows.Forms.ComboBox();
			this.comboMajShape = new System.Windows.Forms.ComboBox();
			this.label16 = new System.Windows.Forms.Label();
			this.checkMajVisible = new System.Windows.Forms.CheckBox();
			this.groupBox7 = new System.Windows.Forms.GroupBox();
			this.udMajCustom = new qualelia.View.Utility.FormattedNumericUpDown();
			this.radioMajCustom = new System.Windows.Forms.RadioButton();
			this.radioMajAuto = new System.Windows.Forms.RadioButton();
			this.tabPage4 = new System.Windows.Forms.TabPage();
			this.groupBox10 = new System.Windows.Forms.GroupBox();
			this.label27 = new System.Windows.Forms.Label();
			this.udMinBorderWidth = new System.Windows.Forms.NumericUpDown();
			this.label28 = new System.Windows.Forms.Label();
			this.btnMinBorder = new qualelia.View.Utility.ButtonColorEdit();
			this.label29 = new System.Windows.Forms.Label();
			this.btnMinFill = new qualelia.View.Utility.ButtonColorEdit();
			this.groupBox11 = new System.Windows.Forms.GroupBox();
			this.comboMinPlace = new System.Windows.Forms.ComboBox();
			this.comboMinShape = new System.Windows.Forms.ComboBox();
			this.label30 = new System.Windows.Forms.Label();
			this.udMinWidth = new System.Windows.Forms.NumericUpDown();
			this.label31 = new System.Windows.Forms.Label();
			this.udMinOffset = new System.Windows.Forms.NumericUpDown();
			this.label32 = new System.Windows.Forms.Label();
			this.udMinLength = new System.Windows.Forms.NumericUpDown();
			this.label33 = new System.Windows.Forms.Label();
			this.label34 = new System.Windows.Forms.Label();
			this.checkMinVisible = new System.Windows.Forms.CheckBox();
			this.groupBox12 = new System.Windows.Forms.GroupBox();
			this.udMinCustom = new qualelia.View.Utility.FormattedNumericUpDown();
			this.radioMinCustom = new System.Windows.Forms.RadioButton();
			this.radioMinAuto = new System.Windows.Forms.RadioButton();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.gbLocationLinear.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.udPosition)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.udEndmargin)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.udStartMargin)).BeginInit();
			this.groupBox3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.udRangeMax)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.udRangeMin)).BeginInit();
			this.gbLocationCircular.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.udSweepAngle)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.udStartAngle)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.udRadius)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.udPivotY)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.udPivotX)).BeginInit();
			this.groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.udShadow)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.udWidth)).BeginInit();
			this.tabPage2.SuspendLayout();
			this.groupBox5.SuspendLayout();
			this.groupBox4.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.udDecimals)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.udOffset)).BeginInit();
			this.gbFont.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.udAngle)).BeginInit();
			this.tabPage3.SuspendLayout();
			this.groupBox9.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.udMajBorderWidth)).BeginInit();
			this.groupBox8.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.udMajWidth)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.udMajOffset)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.udMajLength)).BeginInit();
			this.groupBox7.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.udMajCustom)).BeginInit();
			this.tabPage4.SuspendLayout();
			this.groupBox10.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.udMinBorderWidth)).BeginInit();
			this.groupBox11.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.udMinWidth)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.udMinOffset)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.udMinLength)).BeginInit();
			this.groupBox12.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.udMinCustom)).BeginInit();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Controls.Add(this.tabPage3);
			this.tabControl1.Controls.Add(this.tabPage4);
			resources.ApplyResources(this.tabControl1, "tabControl1");
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			// 
			// tabPage1
			// 
			resources.ApplyResources(this.tabPage1, "tabPage1");
			this.tabPage1.Controls.Add(this.gbLocationLinear);
			this.tabPage1.Controls.Add(this.groupBox3);
			this.tabPage1.Controls.Add(this.gbLocationCircular);
			this.tabPage1.Controls.Add(this.groupBox2);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// gbLocationLinear
			// 
			resources.ApplyResources(this.gbLocationLinear, "gbLocationLinear");
			this.gbLocationLinear.Controls.Add(this.udPosition);
			this.gbLocationLinear.Controls.Add(this.label36);
			this.gbLocationLinear.Controls.Add(this.udEndmargin);
			this.gbLocationLinear.Controls.Add(this.label37);
			this.gbLocationLinear.Controls.Add(this.udStartMargin);
			this.gbLocationLinear.Controls.Add(this.label39);
			this.gbLocationLinear.Name = "gbLocationLinear";
			this.gbLocationLinear.TabStop = false;
			// 
			// udPosition
			// 
			resources.ApplyResources(this.udPosition, "udPosition");
			this.udPosition.Name = "udPosition";
			this.udPosition.ValueChanged += new System.EventHandler(this.udLinearScale_Changed);
			// 
			// label36
			// 
			resources.ApplyResources(this.label36, "label36");
			this.label36.Name = "label36";
			// 
			// udEndmargin
			// 
			resources.ApplyResources(this.udEndmargin, "udEndmargin");
			this.udEndmargin.Name = "udEndmargin";
			this.udEndmargin.ValueChanged += new System.EventHandler(this.udLinearScale_Changed);
			// 
			// label37
			// 
			resources.ApplyResources(this.label37, "label37");
			this.label37.Name = "label37";
			// 
			// udStartMargin
			// 
			resources.ApplyResources(this.udStartMargin, "udStartMargin");
			this.udStartMargin.Name = "udStartMargin";
			this.udStartMargin.ValueChanged += new System.EventHandler(this.udLinearScale_Changed);
			// 
			// label39
			// 
			resources.ApplyResources(this.label39, "label39");
			this.label39.Name = "label39";
			// 
			// groupBox3
			// 
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.udRangeMax);
			this.groupBox3.Controls.Add(this.udRangeMin);
			this.groupBox3.Controls.Add(this.checkRangeLog);
			this.groupBox3.Controls.Add(this.checkRangeReverse);
			this.groupBox3.Controls.Add(this.label25);
			this.groupBox3.Controls.Add(this.label11);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// udRangeMax
			// 
			resources.ApplyResources(this.udRangeMax, "udRangeMax");
			this.udRangeMax.Maximum = new System.Decimal(new int[] {
																	   1000000,
																	   0,
																	   0,
																	   0});
			this.udRangeMax.Minimum = new System.Decimal(new int[] {
																	   1000000,
																	   0,
																	   0,
																	   -2147483648});
			this.udRangeMax.Name = "udRangeMax";
			this.udRangeMax.Notation = qualelia.View.Utility.FormattedNumericUpDown.NotationType.SIWithUnitPrefix;
			this.udRangeMax.ValueChanged += new System.EventHandler(this.udRangeAppearance_Changed);
			// 
			// udRangeMin
			// 
			resources.ApplyResources(this.udRangeMin, "udRangeMin");
			this.udRangeMin.Maximum = new System.Decimal(new int[] {
																	   1000000,
																	   0,
																	   0,
																	   0});
			this.udRangeMin.Minimum = new System.Decimal(new int[] {
																	   1000000,
																	   0,
																	   0,
																	   -2147483648});
			this.udRangeMin.Name = "udRangeMin";
			this.udRangeMin.Notation = qualelia.View.Utility.FormattedNumericUpDown.NotationType.SIWithUnitPrefix;
			this.udRangeMin.ValueChanged += new System.EventHandler(this.udRangeAppearance_Changed);
			// 
			// checkRangeLog
			// 
			resources.ApplyResources(this.checkRangeLog, "checkRangeLog");
			this.checkRangeLog.Name = "checkRangeLog";
			this.checkRangeLog.UseVisualStyleBackColor = true;
			this.checkRangeLog.CheckedChanged += new System.EventHandler(this.checkRange_CheckedChanged);
			// 
			// checkRangeReverse
			// 
			resources.ApplyResources(this.checkRangeReverse, "checkRangeReverse");
			this.checkRangeReverse.Name = "checkRangeReverse";
			this.checkRangeReverse.UseVisualStyleBackColor = true;
			this.checkRangeReverse.CheckedChanged += new System.EventHandler(this.checkRange_CheckedChanged);
			// 
			// label25
			// 
			resources.ApplyResources(this.label25, "label25");
			this.label25.Name = "label25";
			// 
			// label11
			// 
			resources.ApplyResources(this.label11, "label11");
			this.label11.Name = "label11";
			// 
			// gbLocationCircular
			// 
			resources.ApplyResources(this.gbLocationCircular, "gbLocationCircular");
			this.gbLocationCircular.Controls.Add(this.label35);
			this.gbLocationCircular.Controls.Add(this.label12);
			this.gbLocationCircular.Controls.Add(this.udSweepAngle);
			this.gbLocationCircular.Controls.Add(this.label2);
			this.gbLocationCircular.Controls.Add(this.udStartAngle);
			this.gbLocationCircular.Controls.Add(this.label4);
			this.gbLocationCircular.Controls.Add(this.udRadius);
			this.gbLocationCircular.Controls.Add(this.udPivotY);
			this.gbLocationCircular.Controls.Add(this.label3);
			this.gbLocationCircular.Controls.Add(this.udPivotX);
			this.gbLocationCircular.Controls.Add(this.label9);
			this.gbLocationCircular.Controls.Add(this.label1);
			this.gbLocationCircular.Name = "gbLocationCircular";
			this.gbLocationCircular.TabStop = false;
			// 
			// label35
			// 
			resources.ApplyResources(this.label35, "label35");
			this.label35.Name = "label35";
			// 
			// label12
			// 
			resources.ApplyResources(this.label12, "label12");
			this.label12.Name = "label12";
			// 
			// udSweepAngle
			// 
			this.udSweepAngle.Increment = new System.Decimal(new int[] {
																		   5,
																		   0,
																		   0,
																		   0});
			resources.ApplyResources(this.udSweepAngle, "udSweepAngle");
			this.udSweepAngle.Maximum = new System.Decimal(new int[] {
																		 360,
																		 0,
																		 0,
																		 0});
			this.udSweepAngle.Name = "udSweepAngle";
			this.udSweepAngle.ValueChanged += new System.EventHandler(this.udCircularScale_Changed);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// udStartAngle
			// 
			this.udStartAngle.Increment = new System.Decimal(new int[] {
																		   5,
																		   0,
																		   0,
																		   0});
			resources.ApplyResources(this.udStartAngle, "udStartAngle");
			this.udStartAngle.Maximum = new System.Decimal(new int[] {
																		 360,
																		 0,
																		 0,
																		 0});
			this.udStartAngle.Name = "udStartAngle";
			this.udStartAngle.ValueChanged += new System.EventHandler(this.udCircularScale_Changed);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// udRadius
			// 
			resources.ApplyResources(this.udRadius, "udRadius");
			this.udRadius.Name = "udRadius";
			this.udRadius.ValueChanged += new System.EventHandler(this.udCircularScale_Changed);
			// 
			// udPivotY
			// 
			resources.ApplyResources(this.udPivotY, "udPivotY");
			this.udPivotY.Maximum = new System.Decimal(new int[] {
																	 300,
																	 0,
																	 0,
																	 0});
			this.udPivotY.Minimum = new System.Decimal(new int[] {
																	 300,
																	 0,
																	 0,
																	 -2147483648});
			this.udPivotY.Name = "udPivotY";
			this.udPivotY.ValueChanged += new System.EventHandler(this.udCircularScale_Changed);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// udPivotX
			// 
			resources.ApplyResources(this.udPivotX, "udPivotX");
			this.udPivotX.Maximum = new System.Decimal(new int[] {
																	 300,
																	 0,
																	 0,
																	 0});
			this.udPivotX.Minimum = new System.Decimal(new int[] {
																	 300,
																	 0,
																	 0,
																	 -2147483648});
			this.udPivotX.Name = "udPivotX";
			this.udPivotX.ValueChanged += new System.EventHandler(this.udCircularScale_Changed);
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.comboGradient);
			this.groupBox2.Controls.Add(this.label40);
			this.groupBox2.Controls.Add(this.label38);
			this.groupBox2.Controls.Add(this.btnFillStop);
			this.groupBox2.Controls.Add(this.label8);
			this.groupBox2.Controls.Add(this.btnBorder);
			this.groupBox2.Controls.Add(this.label7);
			this.groupBox2.Controls.Add(this.udShadow);
			this.groupBox2.Controls.Add(this.label6);
			this.groupBox2.Controls.Add(this.udWidth);
			this.groupBox2.Controls.Add(this.btnFillStart);
			this.groupBox2.Controls.Add(this.label5);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// comboGradient
			// 
			this.comboGradient.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboGradient.FormattingEnabled = true;
			this.comboGradient.Items.AddRange(new object[] {
															   resources.GetString("comboGradient.Items"),
															   resources.GetString("comboGradient.Items1"),
															   resources.GetString("comboGradient.Items2"),
															   resources.GetString("comboGradient.Items3"),
															   resources.GetString("comboGradient.Items4"),
															   resources.GetString("comboGradient.Items5"),
															   resources.GetString("comboGradient.Items6"),
															   resources.GetString("comboGradient.Items7")});
			resources.ApplyResources(this.comboGradient, "comboGradient");
			this.comboGradient.Name = "comboGradient";
			this.comboGradient.SelectedIndexChanged += new System.EventHandler(this.btnAppearance_Click);
			// 
			// label40
			// 
			resources.ApplyResources(this.label40, "label40");
			this.label40.Name = "label40";
			// 
			// label38
			// 
			resources.ApplyResources(this.label38, "label38");
			this.label38.Name = "label38";
			// 
			// btnFillStop
			// 
			this.btnFillStop.AllowTransparant = false;
			this.btnFillStop.ColorDialog = null;
			resources.ApplyResources(this.btnFillStop, "btnFillStop");
			this.btnFillStop.Name = "btnFillStop";
			this.btnFillStop.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
			this.btnFillStop.UseVisualStyleBackColor = true;
			this.btnFillStop.Click += new System.EventHandler(this.btnAppearance_Click);
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// btnBorder
			// 
			this.btnBorder.AllowTransparant = false;
			this.btnBorder.ColorDialog = null;
			resources.ApplyResources(this.btnBorder, "btnBorder");
			this.btnBorder.Name = "btnBorder";
			this.btnBorder.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
			this.btnBorder.UseVisualStyleBackColor = true;
			this.btnBorder.Click += new System.EventHandler(this.btnAppearance_Click);
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// udShadow
			// 
			resources.ApplyResources(this.udShadow, "udShadow");
			this.udShadow.Maximum = new System.Decimal(new int[] {
																	 20,
																	 0,
																	 0,
																	 0});
			this.udShadow.Minimum = new System.Decimal(new int[] {
																	 20,
																	 0,
																	 0,
																	 -2147483648});
			this.udShadow.Name = "udShadow";
			this.udShadow.ValueChanged += new System.EventHandler(this.udRangeAppearance_Changed);
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// udWidth
			// 
			resources.ApplyResources(this.udWidth, "udWidth");
			this.udWidth.Name = "udWidth";
			this.udWidth.ValueChanged += new System.EventHandler(this.udRangeAppearance_Changed);
			// 
			// btnFillStart
			// 
			this.btnFillStart.AllowTransparant = false;
			this.btnFillStart.ColorDialog = null;
			resources.ApplyResources(this.btnFillStart, "btnFillStart");
			this.btnFillStart.Name = "btnFillStart";
			this.btnFillStart.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
			this.btnFillStart.UseVisualStyleBackColor = true;
			this.btnFillStart.Click += new System.EventHandler(this.btnAppearance_Click);
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// tabPage2
			// 
			resources.ApplyResources(this.tabPage2, "tabPage2");
			this.tabPage2.Controls.Add(this.groupBox5);
			this.tabPage2.Controls.Add(this.groupBox4);
			this.tabPage2.Controls.Add(this.gbFont);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.UseVisualStyleBackColor = true;
			// 
			// groupBox5
			// 
			resources.ApplyResources(this.groupBox5, "groupBox5");
			this.groupBox5.Controls.Add(this.checkTicksOnScale);
			this.groupBox5.Controls.Add(this.checkUpsideDown);
			this.groupBox5.Controls.Add(this.checkRotateLabels);
			this.groupBox5.Controls.Add(this.checkEndLabels);
			this.groupBox5.Controls.Add(this.checkAdaptFont);
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.TabStop = false;
			// 
			// checkTicksOnScale
			// 
			resources.ApplyResources(this.checkTicksOnScale, "checkTicksOnScale");
			this.checkTicksOnScale.Name = "checkTicksOnScale";
			this.checkTicksOnScale.UseVisualStyleBackColor = true;
			this.checkTicksOnScale.CheckedChanged += new System.EventHandler(this.LabelOptions_Changed);
			// 
			// checkUpsideDown
			// 
			resources.ApplyResources(this.checkUpsideDown, "checkUpsideDown");
			this.checkUpsideDown.Name = "checkUpsideDown";
			this.checkUpsideDown.UseVisualStyleBackColor = true;
			this.checkUpsideDown.CheckedChanged += new System.EventHandler(this.LabelOptions_Changed);
			// 
			// checkRotateLabels
			// 
			resources.ApplyResources(this.checkRotateLabels, "checkRotateLabels");
			this.checkRotateLabels.Name = "checkRotateLabels";
			this.checkRotateLabels.UseVisualStyleBackColor = true;
			this.checkRotateLabels.CheckedChanged += new System.EventHandler(this.LabelOptions_Changed);
			// 
			// checkEndLabels
			// 
			resources.ApplyResources(this.checkEndLabels, "checkEndLabels");
			this.checkEndLabels.Name = "checkEndLabels";
			this.checkEndLabels.UseVisualStyleBackColor = true;
			this.checkEndLabels.CheckedChanged += new System.EventHandler(this.LabelOptions_Changed);
			// 
			// checkAdaptFont
			// 
			resources.ApplyResources(this.checkAdaptFont, "checkAdaptFont");
			this.checkAdaptFont.Name = "checkAdaptFont";
			this.checkAdaptFont.UseVisualStyleBackColor = true;
			this.checkAdaptFont.CheckedChanged += new System.EventHandler(this.LabelOptions_Changed);
			// 
			// groupBox4
			// 
			resources.ApplyResources(this.groupBox4, "groupBox4");
			this.groupBox4.Controls.Add(this.label14);
			this.groupBox4.Controls.Add(this.udDecimals);
			this.groupBox4.Controls.Add(this.label13);
			this.groupBox4.Controls.Add(this.udOffset);
			this.groupBox4.Controls.Add(this.label10);
			this.groupBox4.Controls.Add(this.radioCross);
			this.groupBox4.Controls.Add(this.radioOutside);
			this.groupBox4.Controls.Add(this.radioInside);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.TabStop = false;
			// 
			// label14
			// 
			resources.ApplyResources(this.label14, "label14");
			this.label14.Name = "label14";
			// 
			// udDecimals
			// 
			resources.ApplyResources(this.udDecimals, "udDecimals");
			this.udDecimals.Maximum = new System.Decimal(new int[] {
																	   6,
																	   0,
																	   0,
																	   0});
			this.udDecimals.Name = "udDecimals";
			this.udDecimals.ValueChanged += new System.EventHandler(this.udLabels_Changed);
			// 
			// label13
			// 
			resources.ApplyResources(this.label13, "label13");
			this.label13.Name = "label13";
			// 
			// udOffset
			// 
			resources.ApplyResources(this.udOffset, "udOffset");
			this.udOffset.Minimum = new System.Decimal(new int[] {
																	 100,
																	 0,
																	 0,
																	 -2147483648});
			this.udOffset.Name = "udOffset";
			this.udOffset.ValueChanged += new System.EventHandler(this.udLabels_Changed);
			// 
			// label10
			// 
			resources.ApplyResources(this.label10, "label10");
			this.label10.Name = "label10";
			// 
			// radioCross
			// 
			resources.ApplyResources(this.radioCross, "radioCross");
			this.radioCross.Name = "radioCross";
			this.radioCross.TabStop = true;
			this.radioCross.UseVisualStyleBackColor = true;
			this.radioCross.CheckedChanged += new System.EventHandler(this.LabelPlacement_Changed);
			// 
			// radioOutside
			// 
			resources.ApplyResources(this.radioOutside, "radioOutside");
			this.radioOutside.Name = "radioOutside";
			this.radioOutside.TabStop = true;
			this.radioOutside.UseVisualStyleBackColor = true;
			this.radioOutside.CheckedChanged += new System.EventHandler(this.LabelPlacement_Changed);
			// 
			// radioInside
			// 
			resources.ApplyResources(this.radioInside, "radioInside");
			this.radioInside.Name = "radioInside";
			this.radioInside.TabStop = true;
			this.radioInside.UseVisualStyleBackColor = true;
			this.radioInside.CheckedChanged += new System.EventHandler(this.LabelPlacement_Changed);
			// 
			// gbFont
			// 
			resources.ApplyResources(this.gbFont, "gbFont");
			this.gbFont.Controls.Add(this.tbFont);
			this.gbFont.Controls.Add(this.label15);
			this.gbFont.Controls.Add(this.btnFontColor);
			this.gbFont.Controls.Add(this.label23);
			this.gbFont.Controls.Add(this.udAngle);
			this.gbFont.Controls.Add(this.label24);
			this.gbFont.Name = "gbFont";
			this.gbFont.TabStop = false;
			// 
			// tbFont
			// 
			resources.ApplyResources(this.tbFont, "tbFont");
			this.tbFont.Name = "tbFont";
			// 
			// label15
			// 
			resources.ApplyResources(this.label15, "label15");
			this.label15.Name = "label15";
			// 
			// btnFontColor
			// 
			this.btnFontColor.AllowTransparant = false;
			resources.ApplyResources(this.btnFontColor, "btnFontColor");
			this.btnFontColor.ColorDialog = null;
			this.btnFontColor.Name = "btnFontColor";
			this.btnFontColor.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
			this.btnFontColor.UseVisualStyleBackColor = true;
			this.btnFontColor.Click += new System.EventHandler(this.LabelFont_Changed);
			// 
			// label23
			// 
			resources.ApplyResources(this.label23, "label23");
			this.label23.Name = "label23";
			// 
			// udAngle
			// 
			this.udAngle.Increment = new System.Decimal(new int[] {
																	  5,
																	  0,
																	  0,
																	  0});
			resources.ApplyResources(this.udAngle, "udAngle");
			this.udAngle.Maximum = new System.Decimal(new int[] {
																	360,
																	0,
																	0,
																	0});
			this.udAngle.Name = "udAngle";
			this.udAngle.ValueChanged += new System.EventHandler(this.udLabels_Changed);
			// 
			// label24
			// 
			resources.ApplyResources(this.label24, "label24");
			this.label24.Name = "label24";
			// 
			// tabPage3
			// 
			resources.ApplyResources(this.tabPage3, "tabPage3");
			this.tabPage3.Controls.Add(this.groupBox9);
			this.tabPage3.Controls.Add(this.groupBox8);
			this.tabPage3.Controls.Add(this.groupBox7);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.UseVisualStyleBackColor = true;
			// 
			// groupBox9
			// 
			resources.ApplyResources(this.groupBox9, "groupBox9");
			this.groupBox9.Controls.Add(this.label26);
			this.groupBox9.Controls.Add(this.udMajBorderWidth);
			this.groupBox9.Controls.Add(this.label22);
			this.groupBox9.Controls.Add(this.btnMajBorder);
			this.groupBox9.Controls.Add(this.label21);
			this.groupBox9.Controls.Add(this.btnMajFill);
			this.groupBox9.Name = "groupBox9";
			this.groupBox9.TabStop = false;
			// 
			// label26
			// 
			resources.ApplyResources(this.label26, "label26");
			this.label26.Name = "label26";
			// 
			// udMajBorderWidth
			// 
			resources.ApplyResources(this.udMajBorderWidth, "udMajBorderWidth");
			this.udMajBorderWidth.Maximum = new System.Decimal(new int[] {
																			 20,
																			 0,
																			 0,
																			 0});
			this.udMajBorderWidth.Name = "udMajBorderWidth";
			this.udMajBorderWidth.ValueChanged += new System.EventHandler(this.udMajTick_Changed);
			// 
			// label22
			// 
			resources.ApplyResources(this.label22, "label22");
			this.label22.Name = "label22";
			// 
			// btnMajBorder
			// 
			this.btnMajBorder.AllowTransparant = false;
			this.btnMajBorder.ColorDialog = null;
			resources.ApplyResources(this.btnMajBorder, "btnMajBorder");
			this.btnMajBorder.Name = "btnMajBorder";
			this.btnMajBorder.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
			this.btnMajBorder.UseVisualStyleBackColor = true;
			this.btnMajBorder.Click += new System.EventHandler(this.btnMajBorder_Click);
			// 
			// label21
			// 
			resources.ApplyResources(this.label21, "label21");
			this.label21.Name = "label21";
			// 
			// btnMajFill
			// 
			this.btnMajFill.AllowTransparant = false;
			this.btnMajFill.ColorDialog = null;
			resources.ApplyResources(this.btnMajFill, "btnMajFill");
			this.btnMajFill.Name = "btnMajFill";
			this.btnMajFill.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
			this.btnMajFill.UseVisualStyleBackColor = true;
			this.btnMajFill.Click += new System.EventHandler(this.btnMajBorder_Click);
			// 
			// groupBox8
			// 
			resources.ApplyResources(this.groupBox8, "groupBox8");
			this.groupBox8.Controls.Add(this.label20);
			this.groupBox8.Controls.Add(this.udMajWidth);
			this.groupBox8.Controls.Add(this.label19);
			this.groupBox8.Controls.Add(this.udMajOffset);
			this.groupBox8.Controls.Add(this.label18);
			this.groupBox8.Controls.Add(this.udMajLength);
			this.groupBox8.Controls.Add(this.label17);
			this.groupBox8.Controls.Add(this.comboMajPlace);
			this.groupBox8.Controls.Add(this.comboMajShape);
			this.groupBox8.Controls.Add(this.label16);
			this.groupBox8.Controls.Add(this.checkMajVisible);
			this.groupBox8.Name = "groupBox8";
			this.groupBox8.TabStop = false;
			// 
			// label20
			// 
			resources.ApplyResources(this.label20, "label20");
			this.label20.Name = "label20";
			// 
			// udMajWidth
			// 
			resources.ApplyResources(this.udMajWidth, "udMajWidth");
			this.udMajWidth.Name = "udMajWidth";
			this.udMajWidth.ValueChanged += new System.EventHandler(this.udMajTick_Changed);
			// 
			// label19
			// 
			resources.ApplyResources(this.label19, "label19");
			this.label19.Name = "label19";
			// 
			// udMajOffset
			// 
			resources.ApplyResources(this.udMajOffset, "udMajOffset");
			this.udMajOffset.Minimum = new System.Decimal(new int[] {
																		100,
																		0,
																		0,
																		-2147483648});
			this.udMajOffset.Name = "udMajOffset";
			this.udMajOffset.ValueChanged += new System.EventHandler(this.udMajTick_Changed);
			// 
			// label18
			// 
			resources.ApplyResources(this.label18, "label18");
			this.label18.Name = "label18";
			// 
			// udMajLength
			// 
			resources.ApplyResources(this.udMajLength, "udMajLength");
			this.udMajLength.Name = "udMajLength";
			this.udMajLength.ValueChanged += new System.EventHandler(this.udMajTick_Changed);
			// 
			// label17
			// 
			resources.ApplyResources(this.label17, "label17");
			this.label17.Name = "label17";
			// 
			// comboMajPlace
			// 
			this.comboMajPlace.FormattingEnabled = true;
			this.comboMajPlace.Items.AddRange(new object[] {
															   resources.GetString("comboMajPlace.Items"),
															   resources.GetString("comboMajPlace.Items1"),
															   resources.GetString("comboMajPlace.Items2")});
			resources.ApplyResources(this.comboMajPlace, "comboMajPlace");
			this.comboMajPlace.Name = "comboMajPlace";
			this.comboMajPlace.SelectedIndexChanged += new System.EventHandler(this.comboMaj_SelectedIndexChanged);
			// 
			// comboMajShape
			// 
			this.comboMajShape.FormattingEnabled = true;
			this.comboMajShape.Items.AddRange(new object[] {
															   resources.GetString("comboMajShape.Items"),
															   resources.GetString("comboMajShape.Items1"),
															   resources.GetString("comboMajShape.Items2"),
															   resources.GetString("comboMajShape.Items3"),
															   resources.GetString("comboMajShape.Items4"),
															   resources.GetString("comboMajShape.Items5"),
															   resources.GetString("comboMajShape.Items6"),
															   resources.GetString("comboMajShape.Items7"),
															   resources.GetString("comboMajShape.Items8")});
			resources.ApplyResources(this.comboMajShape, "comboMajShape");
			this.comboMajShape.Name = "comboMajShape";
			this.comboMajShape.SelectedIndexChanged += new System.EventHandler(this.comboMaj_SelectedIndexChanged);
			// 
			// label16
			// 
			resources.ApplyResources(this.label16, "label16");
			this.label16.Name = "label16";
			// 
			// checkMajVisible
			// 
			resources.ApplyResources(this.checkMajVisible, "checkMajVisible");
			this.checkMajVisible.Name = "checkMajVisible";
			this.checkMajVisible.UseVisualStyleBackColor = true;
			this.checkMajVisible.CheckedChanged += new System.EventHandler(this.RadioMajTick_changed);
			// 
			// groupBox7
			// 
			resources.ApplyResources(this.groupBox7, "groupBox7");
			this.groupBox7.Controls.Add(this.udMajCustom);
			this.groupBox7.Controls.Add(this.radioMajCustom);
			this.groupBox7.Controls.Add(this.radioMajAuto);
			this.groupBox7.Name = "groupBox7";
			this.groupBox7.TabStop = false;
			// 
			// udMajCustom
			// 
			resources.ApplyResources(this.udMajCustom, "udMajCustom");
			this.udMajCustom.Maximum = new System.Decimal(new int[] {
																		1000000,
																		0,
																		0,
																		0});
			this.udMajCustom.Name = "udMajCustom";
			this.udMajCustom.Notation = qualelia.View.Utility.FormattedNumericUpDown.NotationType.SIWithUnitPrefix;
			this.udMajCustom.Value = new System.Decimal(new int[] {
																	  10,
																	  0,
																	  0,
																	  0});
			this.udMajCustom.ValueChanged += new System.EventHandler(this.udMajTick_Changed);
			// 
			// radioMajCustom
			// 
			resources.ApplyResources(this.radioMajCustom, "radioMajCustom");
			this.radioMajCustom.Name = "radioMajCustom";
			this.radioMajCustom.TabStop = true;
			this.radioMajCustom.UseVisualStyleBackColor = true;
			this.radioMajCustom.CheckedChanged += new System.EventHandler(this.RadioMajTick_changed);
			// 
			// radioMajAuto
			// 
			resources.ApplyResources(this.radioMajAuto, "radioMajAuto");
			this.radioMajAuto.Name = "radioMajAuto";
			this.radioMajAuto.TabStop = true;
			this.radioMajAuto.UseVisualStyleBackColor = true;
			this.radioMajAuto.CheckedChanged += new System.EventHandler(this.RadioMajTick_changed);
			// 
			// tabPage4
			// 
			resources.ApplyResources(this.tabPage4, "tabPage4");
			this.tabPage4.Controls.Add(this.groupBox10);
			this.tabPage4.Controls.Add(this.groupBox11);
			this.tabPage4.Controls.Add(this.groupBox12);
			this.tabPage4.Name = "tabPage4";
			this.tabPage4.UseVisualStyleBackColor = true;
			// 
			// groupBox10
			// 
			resources.ApplyResources(this.groupBox10, "groupBox10");
			this.groupBox10.Controls.Add(this.label27);
			this.groupBox10.Controls.Add(this.udMinBorderWidth);
			this.groupBox10.Controls.Add(this.label28);
			this.groupBox10.Controls.Add(this.btnMinBorder);
			this.groupBox10.Controls.Add(this.label29);
			this.groupBox10.Controls.Add(this.btnMinFill);
			this.groupBox10.Name = "groupBox10";
			this.groupBox10.TabStop = false;
			// 
			// label27
			// 
			resources.ApplyResources(this.label27, "label27");
			this.label27.Name = "label27";
			// 
			// udMinBorderWidth
			// 
			resources.ApplyResources(this.udMinBorderWidth, "udMinBorderWidth");
			this.udMinBorderWidth.Name = "udMinBorderWidth";
			this.udMinBorderWidth.ValueChanged += new System.EventHandler(this.udMinTick_Changed);
			// 
			// label28
			// 
			resources.ApplyResources(this.label28, "label28");
			this.label28.Name = "label28";
			// 
			// btnMinBorder
			// 
			this.btnMinBorder.AllowTransparant = false;
			this.btnMinBorder.ColorDialog = null;
			resources.ApplyResources(this.btnMinBorder, "btnMinBorder");
			this.btnMinBorder.Name = "btnMinBorder";
			this.btnMinBorder.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
			this.btnMinBorder.UseVisualStyleBackColor = true;
			this.btnMinBorder.Click += new System.EventHandler(this.btnMinBorder_Click);
			// 
			// label29
			// 
			resources.ApplyResources(this.label29, "label29");
			this.label29.Name = "label29";
			// 
			// btnMinFill
			// 
			this.btnMinFill.AllowTransparant = false;
			this.btnMinFill.ColorDialog = null;
			resources.ApplyResources(this.btnMinFill, "btnMinFill");
			this.btnMinFill.Name = "btnMinFill";
			this.btnMinFill.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
			this.btnMinFill.UseVisualStyleBackColor = true;
			this.btnMinFill.Click += new System.EventHandler(this.btnMinBorder_Click);
			// 
			// groupBox11
			// 
			resources.ApplyResources(this.groupBox11, "groupBox11");
			this.groupBox11.Controls.Add(this.comboMinPlace);
			this.groupBox11.Controls.Add(this.comboMinShape);
			this.groupBox11.Controls.Add(this.label30);
			this.groupBox11.Controls.Add(this.udMinWidth);
			this.groupBox11.Controls.Add(this.label31);
			this.groupBox11.Controls.Add(this.udMinOffset);
			this.groupBox11.Controls.Add(this.label32);
			this.groupBox11.Controls.Add(this.udMinLength);
			this.groupBox11.Controls.Add(this.label33);
			this.groupBox11.Controls.Add(this.label34);
			this.groupBox11.Controls.Add(this.checkMinVisible);
			this.groupBox11.Name = "groupBox11";
			this.groupBox11.TabStop = false;
			// 
			// comboMinPlace
			// 
			this.comboMinPlace.FormattingEnabled = true;
			this.comboMinPlace.Items.AddRange(new object[] {
															   resources.GetString("comboMinPlace.Items"),
															   resources.GetString("comboMinPlace.Items1"),
															   resources.GetString("comboMinPlace.Items2")});
			resources.ApplyResources(this.comboMinPlace, "comboMinPlace");
			this.comboMinPlace.Name = "comboMinPlace";
			this.comboMinPlace.SelectedIndexChanged += new System.EventHandler(this.comboMin_SelectedIndexChanged);
			// 
			// comboMinShape
			// 
			this.comboMinShape.FormattingEnabled = true;
			this.comboMinShape.Items.AddRange(new object[] {
															   resources.GetString("comboMinShape.Items"),
															   resources.GetString("comboMinShape.Items1"),
															   resources.GetString("comboMinShape.Items2"),
															   resources.GetString("comboMinShape.Items3"),
															   resources.GetString("comboMinShape.Items4"),
															   resources.GetString("comboMinShape.Items5"),
															   resources.GetString("comboMinShape.Items6"),
															   resources.GetString("comboMinShape.Items7"),
															   resources.GetString("comboMinShape.Items8")});
			resources.ApplyResources(this.comboMinShape, "comboMinShape");
			this.comboMinShape.Name = "comboMinShape";
			this.comboMinShape.SelectedIndexChanged += new System.EventHandler(this.comboMin_SelectedIndexChanged);
			// 
			// label30
			// 
			resources.ApplyResources(this.label30, "label30");
			this.label30.Name = "label30";
			// 
			// udMinWidth
			// 
			resources.ApplyResources(this.udMinWidth, "udMinWidth");
			this.udMinWidth.Name = "udMinWidth";
			this.udMinWidth.ValueChanged += new System.EventHandler(this.udMinTick_Changed);
			// 
			// label31
			// 
			resources.ApplyResources(this.label31, "label31");
			this.label31.Name = "label31";
			// 
			// udMinOffset
			// 
			resources.ApplyResources(this.udMinOffset, "udMinOffset");
			this.udMinOffset.Minimum = new System.Decimal(new int[] {
																		100,
																		0,
																		0,
																		-2147483648});
			this.udMinOffset.Name = "udMinOffset";
			this.udMinOffset.ValueChanged += new System.EventHandler(this.udMinTick_Changed);
			// 
			// label32
			// 
			resources.ApplyResources(this.label32, "label32");
			this.label32.Name = "label32";
			// 
			// udMinLength
			// 
			resources.ApplyResources(this.udMinLength, "udMinLength");
			this.udMinLength.Name = "udMinLength";
			this.udMinLength.ValueChanged += new System.EventHandler(this.udMinTick_Changed);
			// 
			// label33
			// 
			resources.ApplyResources(this.label33, "label33");
			this.label33.Name = "label33";
			// 
			// label34
			// 
			resources.ApplyResources(this.label34, "label34");
			this.label34.Name = "label34";
			// 
			// checkMinVisible
			// 
			resources.ApplyResources(this.checkMinVisible, "checkMinVisible");
			this.checkMinVisible.Name = "checkMinVisible";
			this.checkMinVisible.UseVisualStyleBackColor = true;
			this.checkMinVisible.CheckedChanged += new System.EventHandler(this.RadioMinTick_changed);
			// 
			// groupBox12
			// 
			resources.ApplyResources(this.groupBox12, "groupBox12");
			this.groupBox12.Controls.Add(this.udMinCustom);
			this.groupBox12.Controls.Add(this.radioMinCustom);
			this.groupBox12.Controls.Add(this.radioMinAuto);
			this.groupBox12.Name = "groupBox12";
			this.groupBox12.TabStop = false;
			// 
			// udMinCustom
			// 
			resources.ApplyResources(this.udMinCustom, "udMinCustom");
			this.udMinCustom.Maximum = new System.Decimal(new int[] {
																		1000000,
																		0,
																		0,
																		0});
			this.udMinCustom.Name = "udMinCustom";
			this.udMinCustom.Notation = qualelia.View.Utility.FormattedNumericUpDown.NotationType.SIWithUnitPrefix;
			this.udMinCustom.Value = new System.Decimal(new int[] {
																	  2,
																	  0,
																	  0,
																	  0});
			this.udMinCustom.ValueChanged += new System.EventHandler(this.udMinTick_Changed);
			// 
			// radioMinCustom
			// 
			resources.ApplyResources(this.radioMinCustom, "radioMinCustom");
			this.radioMinCustom.Name = "radioMinCustom";
			this.radioMinCustom.TabStop = true;
			this.radioMinCustom.UseVisualStyleBackColor = true;
			this.radioMinCustom.CheckedChanged += new System.EventHandler(this.RadioMinTick_changed);
			// 
			// radioMinAuto
			// 
			resources.ApplyResources(this.radioMinAuto, "radioMinAuto");
			this.radioMinAuto.Name = "radioMinAuto";
			this.radioMinAuto.TabStop = true;
			this.radioMinAuto.UseVisualStyleBackColor = true;
			this.radioMinAuto.CheckedChanged += new System.EventHandler(this.RadioMinTick_changed);
			// 
			// ScalesControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tabControl1);
			this.MinimumSize = new System.Drawing.Size(500, 0);
			this.Name = "ScalesControl";
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.gbLocationLinear.ResumeLayout(false);
			this.gbLocationLinear.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.udPosition)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.udEndmargin)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.udStartMargin)).EndInit();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.udRangeMax)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.udRangeMin)).EndInit();
			this.gbLocationCircular.ResumeLayout(false);
			this.gbLocationCircular.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.udSweepAngle)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.udStartAngle)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.udRadius)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.udPivotY)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.udPivotX)).EndInit();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.udShadow)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.udWidth)).EndInit();
			this.tabPage2.ResumeLayout(false);
			this.groupBox5.ResumeLayout(false);
			this.groupBox5.PerformLayout();
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.udDecimals)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.udOffset)).EndInit();
			this.gbFont.ResumeLayout(false);
			this.gbFont.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.udAngle)).EndInit();
			this.tabPage3.ResumeLayout(false);
			this.groupBox9.ResumeLayout(false);
			this.groupBox9.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.udMajBorderWidth)).EndInit();
			this.groupBox8.ResumeLayout(false);
			this.groupBox8.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.udMajWidth)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.udMajOffset)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.udMajLength)).EndInit();
			this.groupBox7.ResumeLayout(false);
			this.groupBox7.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.udMajCustom)).EndInit();
			this.tabPage4.ResumeLayout(false);
			this.groupBox10.ResumeLayout(false);
			this.groupBox10.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.udMinBorderWidth)).EndInit();
			this.groupBox11.ResumeLayout(false);
			this.groupBox11.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.udMinWidth)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.udMinOffset)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.udMinLength)).EndInit();
			this.groupBox12.ResumeLayout(false);
			this.groupBox12.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.udMinCustom)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
