/*
 * Binds a Windows Forms panel to a single Dundas gauge pointer so the user can edit it in place.
 * The NamedElement setter stores the pointer under its base and concrete types, fills the scale
 * and type lists, and loads every control while the init flag is raised. Choosing a type rebuilds
 * the type-specific controls and the style list through UpdateStyles. Every other control has a
 * change handler that writes its value straight to the pointer. The constructor puts the signal
 * picker in place of a placeholder text box, and the three colour buttons share one colour dialog.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Dundas.Gauges.WinControl;


using qualelia.Views.Gauges.Properties;


namespace qualelia.Views.Gauges
{
    public partial class PointersControl : UserControl
    {
        /// <summary>
        /// Signal picker created at run time; it takes over the position and tab order of the
        /// designer's tbSignal.
        /// </summary>
        qualelia.View.Utility.ChannelTreeCombobox comboSignal;

        /// <summary>
        /// c and l hold the same element as b when it is a circular or linear pointer. Handlers
        /// branch on whichever is non-null to reach type-specific properties.
        /// </summary>
        CircularPointer c;
        LinearPointer l;
        PointerBase b;

        /// <summary>
        /// True only while the NamedElement setter loads controls. Handlers that check it return
        /// early, so filling a control does not write the value back to the pointer.
        /// </summary>
        bool init;

        public PointersControl(qualelia.Client.View.IViewHost host)
        {
            InitializeComponent();

            // The designer leaves ColorDialog null on all three buttons, so they share this single
            // dialog.
            ColorDialog cd = new ColorDialog();
            btnBorder.ColorDialog = cd;
            btnStart.ColorDialog = cd;
            btnStop.ColorDialog = cd;

            comboSignal = new qualelia.View.Utility.ChannelTreeCombobox(host as qualelia.Client.View.IViewHost2);
            comboSignal.Size = tbSignal.Size;
            comboSignal.Anchor = tbSignal.Anchor;
            comboSignal.Location = tbSignal.Location;
            comboSignal.TabIndex = tbSignal.TabIndex;
            // Limits the tree to numeric channels, because the channel id becomes the pointer's
            // ValueSource.
            comboSignal.Tree.Filter = qualelia.Client.View.ChannelTreeFilter.Numeric;
            tbSignal.Parent.Controls.Add(comboSignal);
            // The placeholder is removed only after its layout values have been copied to
            // comboSignal.
            tbSignal.Parent.Controls.Remove(tbSignal);
            comboSignal.Tree.AfterSelectionChanged += new EventHandler(comboSignal_SelectionChanged);
        }

        private void comboSignal_SelectionChanged(object sender, EventArgs e)
        {
            if (b != null)
                b.ValueSource = comboSignal.ChannelId;
        }

        

        public NamedElement NamedElement
        {
            set
            {
                init = true;

                // Each cast yields null when the element is not of that type. If the element is
                // not a PointerBase, nothing is loaded.
                b = value as PointerBase;
                c = value as CircularPointer;
                l = value as LinearPointer;

                if (b != null)
                {
                    // Runs after c and l are assigned, because UpdateComboScale reads the parent
                    // gauge through them.
                    UpdateComboScale();
                    comboSignal.ChannelId = b.ValueSource;
                    udWidth.Value = (decimal)b.Width;
                    udOffset.Value = (decimal)b.DistanceFromScale;

                    udBorderWidth.Value = b.BorderWidth;
                    udShadow.Value = (decimal)b.ShadowOffset;
                    btnBorder.SelectedColor = b.BorderColor;
                    btnStart.SelectedColor = b.FillColor;
                    btnStop.SelectedColor = b.FillGradientEndColor;
                    comboGradient.SelectedIndex = (int)b.FillGradientType;
                }
                if (c != null)
                {              
                    
                    // Rebuilding the list clears the selection. Setting SelectedIndex below then
                    // runs comboType_SelectedIndexChanged, which shows the type-specific controls
                    // and fills the style list. The cap, marker and bulb fields it loads do not
                    // echo back while init is true.
                    comboType.Items.Clear();
                    comboType.Items.Add(Resources.Needle);
                    comboType.Items.Add(Resources.Marker);
                    comboType.Items.Add(Resources.Bar);
                    if (c.Type == CircularPointerType.Needle)
                        comboType.SelectedIndex = 0;
                    else if (c.Type == CircularPointerType.Marker)
                        comboType.SelectedIndex = 1;
                    else
                        comboType.SelectedIndex = 2;

                    // The list order Inside, Cross, then anything else must match the Placement
                    // values, because comboPlacement_SelectedIndexChanged casts the index
                    // directly.
                    if (c.Placement == Placement.Inside)
                        comboPlacement.SelectedIndex = 0;
                    else if (c.Placement == Placement.Cross)
                        comboPlacement.SelectedIndex = 1;
                    else
                        comboPlacement.SelectedIndex = 2;
                }

                if (l != null)
                {
                    
                    // The linear list differs from the circular one: index 0 is Marker here but
                    // Needle there. The type handler therefore maps indexes per pointer kind
                    // instead of casting.
                    comboType.Items.Clear();
                    comboType.Items.Add(Resources.Marker);
                    comboType.Items.Add(Resources.Bar);
                    comboType.Items.Add(Resources.Thermometer);
                    if (l.Type == LinearPointerType.Marker)
                        comboType.SelectedIndex = 0;
                    else if (l.Type == LinearPointerType.Bar)
                        comboType.SelectedIndex = 1;
                    else
                        comboType.SelectedIndex = 2;

                    if (l.Placement == Placement.Inside)
                        comboPlacement.SelectedIndex = 0;
                    else if (l.Placement == Placement.Cross)
                        comboPlacement.SelectedIndex = 1;
                    else
                        comboPlacement.SelectedIndex = 2;
                }

                // Cleared last, so every control value set above is loaded without triggering
                // writes.
                init = false;

            }
        }

        private void UpdateComboScale()
        {
            comboScale.Items.Clear();
            if (c != null)
            {
                // Assumes the pointer's parent is a CircularGauge. A parent of another type makes
                // this cast throw.
                foreach (CircularScale s in ((CircularGauge)c.ParentElement).Scales)
                    comboScale.Items.Add(s.Name);
            }
            if (l != null)
            {
                foreach (LinearScale s in ((LinearGauge)l.ParentElement).Scales)
                    comboScale.Items.Add(s.Name);
            }
            // Requires b to be non-null; it is only called from inside the setter's b != null
            // branch.
            comboScale.SelectedItem = b.ScaleName;
        }

        private void UpdateStyles()
        {
            comboStyle.Enabled = true;
            comboStyle.Items.Clear();
            if (c != null)
            {
                if (c.Type == CircularPointerType.Needle)
                {
                    // Adds one entry per enum name, numbered from 1. With three names the list is
                    // "Style 1" to "Style 3", and a style whose int value is 1 selects "Style 2".
                    // This requires the enum values to run 0..N-1 in order.
                    for (int i=1;i<=Enum.GetNames(typeof(NeedleStyle)).Length;i++)
                        comboStyle.Items.Add(Resources.Style + " " + i);
                    comboStyle.SelectedIndex = (int)c.NeedleStyle;
                }
                else if (c.Type == CircularPointerType.Marker)
                {
                    for (int i = 1; i <= Enum.GetNames(typeof(MarkerStyle)).Length; i++)
                        comboStyle.Items.Add(Resources.Style + " " + i);
                    comboStyle.SelectedIndex = (int)c.MarkerStyle;
                }
                else
                {
                    // Circular bars have no style choice, so the combo stays empty and disabled.
                    comboStyle.Enabled = false;
                }
            }
            if (l != null)
            {
                if (l.Type == LinearPointerType.Marker)
                {
                    for (int i = 1; i <= Enum.GetNames(typeof(MarkerStyle)).Length; i++)
                        comboStyle.Items.Add(Resources.Style + " " + i);
                    comboStyle.SelectedIndex = (int)l.MarkerStyle;
                }
                else if (l.Type == LinearPointerType.Bar)
                {
                    comboStyle.Enabled = false;
                }
                else
                {
                    for (int i = 1; i <= Enum.GetNames(typeof(ThermometerStyle)).Length; i++)
                        comboStyle.Items.Add(Resources.Style + " " + i);
                    comboStyle.SelectedIndex = (int)l.ThermometerStyle;
                }
            }
        }

        private void comboType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clearing Items in the NamedElement setter resets the selection to -1, which also
            // raises this event. This guard skips that case.
            if (comboType.SelectedIndex < 0)
                return;
            bool wasInit = init;
            init = true;
            // Layout is suspended while several controls are hidden, moved and shown, then resumed
            // once at the end.
            this.SuspendLayout();
            // Hides every type-specific control first, so only the branch below decides what is
            // visible.
            gbCap.Visible = false;
            lblBulbSize.Visible = udBulbSize.Visible = false;
            comboBarStart.Visible = lblBarStart.Visible = false;
            lblBulbOffset.Visible = udBulbOffset.Visible = false;
            lblMarkerLength.Visible = udMarkerLength.Visible = false;

            if (c != null)
            {
                if (comboType.SelectedIndex == 0)
                {
                    // Runs without an init check. During loading it writes back the type the
                    // pointer already has, and it also loads the cap settings.
                    c.Type = CircularPointerType.Needle;
                    gbCap.Visible = true;
                    checkOnTop.Checked = c.CapOnTop;
                    checkVisible.Checked = c.CapVisible;
                    checkReflection.Checked = c.CapReflection;
                    udCapSize.Value = (decimal)c.CapWidth;
                }
                else if (comboType.SelectedIndex == 1)
                {
                    c.Type = CircularPointerType.Marker;
                    udMarkerLength.Value = (decimal)c.MarkerLength;
                    udMarkerLength.Visible = lblMarkerLength.Visible = true;
                }
                else
                {
                    c.Type = CircularPointerType.Bar;
                    // The bar-start row is moved onto the type row's vertical position.
                    lblBarStart.Top = lblType.Top;
                    comboBarStart.Top = comboType.Top;
                    lblBarStart.Visible = comboBarStart.Visible = true;
                    // Index 0 means BarStart.ScaleStart and any other value maps to 1.
                    // comboBarStart_SelectedIndexChanged casts the index back to BarStart.
                    comboBarStart.SelectedIndex = (c.BarStart == BarStart.ScaleStart ? 0 : 1);
                }
            }
            if (l != null)
            {
                if (comboType.SelectedIndex == 0)
                {
                    l.Type = LinearPointerType.Marker;
                    udMarkerLength.Value = (decimal)l.MarkerLength;
                    udMarkerLength.Visible = lblMarkerLength.Visible = true;
                }
                else if (comboType.SelectedIndex == 1)
                {
                    l.Type = LinearPointerType.Bar;
                    lblBarStart.Top = lblType.Top;
                    comboBarStart.Top = comboType.Top;
                    lblBarStart.Visible = comboBarStart.Visible = true;
                    comboBarStart.SelectedIndex = (l.BarStart == BarStart.ScaleStart ? 0 : 1);
                }
                else
                {
                    l.Type = LinearPointerType.Thermometer;
                    // For thermometers the bulb offset sits on the type row and the bulb size on
                    // the style row.
                    lblBulbOffset.Top = lblType.Top;
                    udBulbOffset.Top = comboType.Top;
                    lblBulbOffset.Visible = udBulbOffset.Visible = true;
                    lblBulbSize.Top = lblStyle.Top;
                    udBulbSize.Top = comboStyle.Top;
                    lblBulbSize.Visible = udBulbSize.Visible = true;
                    udBulbSize.Value = (decimal)l.ThermometerBulbSize;
                    udBulbOffset.Value = (decimal)l.ThermometerBulbOffset;
                }
            }

            // Called after Type is set, because the style list and its enabled state depend on the
            // new type.
            UpdateStyles();
            init = wasInit;

            this.ResumeLayout();
        }

        private void comboStyle_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (init || comboStyle.SelectedIndex < 0) return;
            // Bar pointers have no style property, so no branch here writes for them.
            if (c != null)
            {
                if (c.Type == CircularPointerType.Needle)
                    c.NeedleStyle = (NeedleStyle)comboStyle.SelectedIndex;
                else  if (c.Type == CircularPointerType.Marker)
                    c.MarkerStyle = (MarkerStyle)comboStyle.SelectedIndex;
            }
            if (l != null)
            {
                if (l.Type == LinearPointerType.Marker)
                    l.MarkerStyle = (MarkerStyle)comboStyle.SelectedIndex;
                else if (l.Type == LinearPointerType.Thermometer)
                    l.ThermometerStyle = (ThermometerStyle)comboStyle.SelectedIndex;
            }
        }

        private void udWidth_ValueChanged(object sender, EventArgs e)
        {
            if (init) return;
            // Converts the decimal spin value to the float the pointer stores.
            b.Width = (float)udWidth.Value;
        }

        private void udMarkerLength_ValueChanged(object sender, EventArgs e)
        {
            if (init) return;
            if (c != null)
                c.MarkerLength = (float)udMarkerLength.Value;
            if (l != null)
                l.MarkerLength = (float)udMarkerLength.Value;
        }

        /// <summary>
        /// Shared by both bulb spin boxes. Either change writes both values.
        /// </summary>
        private void Bulb_ValueChanged(object sender, EventArgs e)
        {
            if (init) return;
            if (l != null)
            {
                l.ThermometerBulbSize = (float)udBulbSize.Value;
                l.ThermometerBulbOffset = (float)udBulbOffset.Value;
            }
        }

        private void comboBarStart_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (init) return;
            // Casts the list index directly. The order must match the mapping used in
            // comboType_SelectedIndexChanged.
            if (c != null)
                c.BarStart = (BarStart)comboBarStart.SelectedIndex;
            if (l != null)
                l.BarStart = (BarStart)comboBarStart.SelectedIndex;
        }

        private void comboPlacement_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (init) return;
            if (c != null)
                c.Placement = (Placement)comboPlacement.SelectedIndex;
            if (l != null)
                l.Placement = (Placement)comboPlacement.SelectedIndex;
        }

       
        private void udOffset_ValueChanged(object sender, EventArgs e)
        {
            if (init) return;
            // The designer sets this spin box's minimum to -100, so the distance from the scale
            // can be negative.
            b.DistanceFromScale = (float)udOffset.Value;
        }

        private void comboScale_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (init) return;
            // Stores the scale's name, taken from the list UpdateComboScale filled from the parent
            // gauge.
            b.ScaleName = (string)comboScale.SelectedItem;
        }

        /// <summary>
        /// Shared by the border width, shadow and cap size spin boxes. Any change rewrites all
        /// three from the current control values. The designer limits border width to 0..20 and
        /// shadow to -20..20.
        /// </summary>
        private void udAppearance_ValueChanged(object sender, EventArgs e)
        {
            if (init) return;
            b.BorderWidth = (int)udBorderWidth.Value;
            b.ShadowOffset = (float)udShadow.Value;
            if (c != null)
            {
                // Cap width applies only to circular pointers; for linear ones udCapSize is
                // ignored.
                c.CapWidth = (float)udCapSize.Value;
            }
        }

        /// <summary>
        /// Shared by the three colour buttons. Any click writes border, fill and gradient-end
        /// colours together.
        /// </summary>
        private void btnAppearance_Click(object sender, EventArgs e)
        {
            if (init) return;
            b.BorderColor = btnBorder.SelectedColor;
            b.FillColor = btnStart.SelectedColor;
            b.FillGradientEndColor = btnStop.SelectedColor;
        }

        /// <summary>
        /// Shared by the three cap check boxes. Each change writes all three flags.
        /// </summary>
        private void capCheck_Changed(object sender, EventArgs e)
        {
            if (init) return;
            if (c != null)
            {
                c.CapOnTop = checkOnTop.Checked;
                c.CapVisible = checkVisible.Checked;
                c.CapReflection = checkReflection.Checked;
            }
        }

        private void comboGradient_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (init) return;
            // Casts the index straight to GradientType. The eight designer items must match the
            // enum order, as the setter's (int)FillGradientType selection expects.
            b.FillGradientType = (GradientType)comboGradient.SelectedIndex;
        }


    }
}
