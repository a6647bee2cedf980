/*
 * A channel picker combobox that also accepts a typed number, editing a PrefDynamicValue in place.
 * A special tree node stands for the static choice. UpdateDisplay writes the chosen channel, or
 * the invalid id, into the value. The edit box handler turns a typed number into a static default
 * and reports the change.
 */
using System;
using qualelia.View.Utility;
using qualelia.Client.Data;
using System.Windows.Forms;
using qualelia.Client.View;
using qualelia.Utility;
using qualelia.View.Properties;

namespace qualelia.View.GraphMan
{
    class DynamicValueEditor : ChannelTreeCombobox
    {
        PrefDynamicValue dynamicValue;
        IChannelIdParser parser;
        bool bIgnoreTextChanges;
        string staticValueId;

        public DynamicValueEditor(IViewHost2 host) : base (host)
        {
            ReadOnly = false;
            m_editbox.TextChanged += new EventHandler(m_editbox_TextChanged);
            IViewHost3 host3 = host as IViewHost3;
            parser = host3.GetService(typeof(IChannelIdParser)) as IChannelIdParser;
            // The id returned for the special node marks the static choice in channelId and in
            // UpdateDisplay.
            staticValueId = tree.AddSpecialNode(Resources.staticValue, Resources.staticValImage);
        }

        public PrefDynamicValue DynamicValue
        {
            get { return dynamicValue; }
            set 
            { 
                dynamicValue = value;
                channelId = dynamicValue.IsStatic ? staticValueId : dynamicValue.ChannelId;
                UpdateDisplay(channelId);
            }
        }

        protected override void UpdateDisplay(string id)
        {
            // The flag makes m_editbox_TextChanged skip any text change raised while this method
            // assigns Value, so it is not read as user input.
            bIgnoreTextChanges = true;
            if (id == staticValueId)
            {
                displayImage = Resources.staticValImage;
                Value = dynamicValue.DefaultValue.ToString();
                dynamicValue.ChannelId = qualelia.Utility.Util.InvalidId;
            }
            else
            {
                displayImage = parser.GetImage(id);
                Value = parser.GetDisplayName(id);
                dynamicValue.ChannelId = channelId;
            }

            treeId = id;
            bIgnoreTextChanges = false;
        }

        void m_editbox_TextChanged(object sender, EventArgs e)
        {   
            if (bIgnoreTextChanges) 
                return;

            // Text the parser recognizes as a channel is not handled here; other text counts only
            // if it parses as a double in the current culture, and anything else is ignored.
            if (parser.GetChannelType(m_editbox.Text) == Client.Data.ChannelType.Unknown)
            {
                //current text is probably static value
                double oldVal = dynamicValue.DefaultValue;
                double newVal;
                if (double.TryParse(m_editbox.Text, out newVal))
                {
                    dynamicValue.DefaultValue = newVal;
                    channelId = staticValueId;
                    dynamicValue.ChannelId = qualelia.Utility.Util.InvalidId;
                    displayImage = Resources.staticValImage;
                    Invalidate();
                    // A change is reported only when the number differs, with the old value
                    // formatted by ToString and the new one as typed.
                    if (oldVal != dynamicValue.DefaultValue)
                        this.OnValueChanged(oldVal.ToString(), m_editbox.Text);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Removing a new delegate instance works because delegates compare equal by target and
            // method.
            m_editbox.TextChanged -= new EventHandler(m_editbox_TextChanged);
            base.Dispose(disposing);
        }

    }
}
