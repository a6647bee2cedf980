/*
 * Lets the user pick a channel from the inherited tree or type a number, and keeps the result in
 * one DynValueSettings that the editor owns. Choosing a tree entry goes through UpdateDisplay,
 * which writes the matching channel id, static value or NaN into the settings. Typing a number
 * goes through the edit box's TextChanged handler, which makes the settings static. Both paths set
 * channelId, treeId and the shown image, and ignoreTextChanges stops the text that UpdateDisplay
 * writes from being read back as typing.
 */
using System;
using System.Drawing;
using System.Globalization;
using qualelia.Client.Data;
using qualelia.Client.View;

namespace qualelia.View.Utility
{
    /// <summary>
    /// Edits a <see cref="DynValueSettings"/>: a channel chosen from the tree, or a number typed
    /// in as static value; with allowDisable a "disabled" entry sets the static value NaN.
    /// </summary>
    public class DynValueEditor : ChannelTreeCombobox
    {
        private DynValueSettings dynamicValue;
        /// <summary>
        /// Set only while UpdateDisplay runs, so a TextChanged caused by the text it shows is not
        /// parsed as user input.
        /// </summary>
        private bool ignoreTextChanges;
        private readonly string staticValueId;
        /// <summary>
        /// Null unless the editor was built with allowDisable, and every use checks for null first.
        /// </summary>
        private readonly string disabledId;
        private static readonly Image staticImage = new Bitmap(16, 16);

        public DynValueEditor(IViewHost host)
            : this(host, false)
        {
        }

        public DynValueEditor(IViewHost host, bool allowDisable)
            : base(host as IViewHost2)
        {
            ReadOnly = false;
            m_editbox.TextChanged += new EventHandler(m_editbox_TextChanged);
            // Without a tree the special entries fall back to fixed ids, so the id comparisons in
            // UpdateDisplay still work.
            staticValueId = tree == null ? "{static}" : tree.AddSpecialNode("Static value", staticImage);
            if (allowDisable)
                disabledId = tree == null ? "{disabled}" : tree.AddSpecialNode("Disabled", staticImage);
            dynamicValue = new DynValueSettings(0);
        }

        public DynValueSettings DynamicValue
        {
            get { return dynamicValue; }
            set
            {
                // The value is cloned, so later edits never change the caller's object, but the
                // getter returns the editor's own live instance. Null becomes a static 0.
                dynamicValue = value == null ? new DynValueSettings(0) : value.Clone();
                // A static NaN maps to the disabled entry only when that entry exists. Otherwise
                // it falls to the static entry, whose display turns NaN into 0.
                if (!dynamicValue.IsStatic())
                    channelId = dynamicValue.ChannelId;
                else if (disabledId != null && dynamicValue.IsDisabled())
                    channelId = disabledId;
                else
                    channelId = staticValueId;
                UpdateDisplay(channelId);
            }
        }

        protected override void UpdateDisplay(string id)
        {
            ignoreTextChanges = true;
            if (dynamicValue == null)
                dynamicValue = new DynValueSettings(0);
            if (id == staticValueId)
            {
                displayImage = staticImage;
                // The static entry can't show NaN, so a NaN value selected as static becomes 0.
                if (double.IsNaN(dynamicValue.DefaultValue))
                    dynamicValue.DefaultValue = 0;
                Value = dynamicValue.DefaultValue.ToString(CultureInfo.CurrentCulture);
                dynamicValue.ChannelId = "";
            }
            else if (disabledId != null && id == disabledId)
            {
                displayImage = staticImage;
                Value = "Disabled";
                dynamicValue.SetStatic(double.NaN);
            }
            else
            {
                base.UpdateDisplay(id);
                dynamicValue.ChannelId = id;
            }
            treeId = id;
            ignoreTextChanges = false;
            Invalidate();
        }

        private void m_editbox_TextChanged(object sender, EventArgs e)
        {
            if (ignoreTextChanges || dynamicValue == null)
                return;
            double value;
            // Parsed with the current culture, and text that isn't a number leaves the settings
            // and selection unchanged. For example, typing 2.5 while a channel is selected clears
            // the channel and makes the value static 2.5.
            if (double.TryParse(m_editbox.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
            {
                double oldVal = dynamicValue.DefaultValue;
                dynamicValue.SetStatic(value);
                channelId = staticValueId;
                treeId = staticValueId;
                displayImage = staticImage;
                Invalidate();
                // ValueChanged fires only when the number actually changes, with the old value
                // formatted in the current culture.
                if (!oldVal.Equals(value))
                    OnValueChanged(oldVal.ToString(CultureInfo.CurrentCulture), m_editbox.Text);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Removing a newly built delegate works because delegates compare equal by target and
            // method.
            m_editbox.TextChanged -= new EventHandler(m_editbox_TextChanged);
            base.Dispose(disposing);
        }
    }
}
