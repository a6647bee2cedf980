/*
 * Provides two DevExpress repository items for grid cells. RepositoryItemDynValueEdit edits a
 * DynValueSettings value through a popup that holds a text box and, once ChannelTree is set, a
 * channel tree. Opening the popup copies the cell's settings, or makes new static settings from
 * DefaultValue, into a working copy. Typing a number or picking a channel changes that copy, and
 * the copy is handed back as the result when the popup closes. RepositoryItemColorComboEdit keeps
 * a colour array and replaces null with an empty one.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using qualelia.Client.Data;
using qualelia.Client.View;

namespace qualelia.View.Utility
{
    /// <summary>
    /// Grid cell editor for <see cref="DynValueSettings"/> values: the drop-down offers a box
    /// for a static value and the channel tree; the cell shows the value or the channel name.
    /// </summary>
    public class RepositoryItemDynValueEdit : RepositoryItemPopupContainerEdit
    {
        private double defaultValue;
        private IChannelTree channelTree;
        private IChannelIdParser idParser;
        private readonly TextBox tbValue;
        /// <summary>
        /// Working copy for the open popup, set in OnQueryPopUp and returned by OnQueryResultValue;
        /// edits change this clone, not the cell's own object.
        /// </summary>
        private DynValueSettings current;
        /// <summary>
        /// True while OnQueryPopUp fills the text box, so tbValue_TextChanged does not take that
        /// programmatic text for user input.
        /// </summary>
        private bool updating;

        public RepositoryItemDynValueEdit()
        {
            PopupContainerControl popup = new PopupContainerControl();
            popup.Size = new Size(250, 300);
            tbValue = new TextBox();
            tbValue.Dock = DockStyle.Top;
            tbValue.TextChanged += new EventHandler(tbValue_TextChanged);
            tbValue.KeyDown += new KeyEventHandler(tbValue_KeyDown);
            // The box is docked Top; a channel tree added later is docked Fill and brought to
            // front, so it takes the space below the box.
            popup.Controls.Add(tbValue);
            PopupControl = popup;
            QueryPopUp += new System.ComponentModel.CancelEventHandler(OnQueryPopUp);
            QueryResultValue += new QueryResultValueEventHandler(OnQueryResultValue);
        }

        /// <summary>Static value of a cell that has no settings yet.</summary>
        public double DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; }
        }

        public IChannelTree ChannelTree
        {
            get { return channelTree; }
            set
            {
                // The old tree's handler and control are removed first, so a replaced tree no
                // longer writes into current or stays in the popup.
                if (channelTree != null)
                {
                    channelTree.AfterSelect -= new ChannelNodeEventHandler(tree_AfterSelect);
                    PopupControl.Controls.Remove(channelTree.Control);
                }
                channelTree = value;
                if (channelTree != null)
                {
                    channelTree.AfterSelect += new ChannelNodeEventHandler(tree_AfterSelect);
                    Control c = channelTree.Control;
                    c.Dock = DockStyle.Fill;
                    PopupControl.Controls.Add(c);
                    c.BringToFront();
                }
            }
        }

        public IChannelIdParser IdParser
        {
            get { return idParser; }
            set { idParser = value; }
        }

        /// <summary>
        /// Values that are not DynValueSettings get the base text. Static settings show the number
        /// in the current culture, for example 2.5 shows as "2,5" where the comma is the decimal
        /// separator. Channel settings show idParser's display name, or the raw ChannelId when no
        /// parser is set.
        /// </summary>
        public override string GetDisplayText(object value)
        {
            DynValueSettings s = value as DynValueSettings;
            if (s == null)
                return base.GetDisplayText(value);
            if (s.IsStatic())
                return s.DefaultValue.ToString(CultureInfo.CurrentCulture);
            return idParser != null ? idParser.GetDisplayName(s.ChannelId) : s.ChannelId;
        }

        private void OnQueryPopUp(object sender, System.ComponentModel.CancelEventArgs e)
        {
            PopupBaseEdit edit = sender as PopupBaseEdit;
            DynValueSettings s = edit == null ? null : edit.EditValue as DynValueSettings;
            // Cloning keeps popup edits off the cell's object until the result is taken; a cell
            // with no settings starts from static DefaultValue.
            current = s != null ? s.Clone() : new DynValueSettings(defaultValue);
            updating = true;
            // A channel setting shows an empty box.
            tbValue.Text = current.IsStatic() ? current.DefaultValue.ToString(CultureInfo.CurrentCulture) : "";
            updating = false;
        }

        private void OnQueryResultValue(object sender, QueryResultValueEventArgs e)
        {
            // If no popup has opened, current is null and the result value is left unchanged.
            if (current != null)
                e.Value = current;
        }

        private void tbValue_TextChanged(object sender, EventArgs e)
        {
            double v;
            // Text that does not parse, such as an empty box or a half-typed "1e", leaves current
            // as it was; a parsed number makes the setting static through SetStatic.
            if (!updating && current != null && double.TryParse(tbValue.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out v))
                current.SetStatic(v);
        }

        private void tbValue_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter closes the popup, which ends with OnQueryResultValue returning current.
            if (e.KeyCode == Keys.Enter && PopupControl.OwnerEdit != null)
                PopupControl.OwnerEdit.ClosePopup();
        }

        private void tree_AfterSelect(IChannelTree sender, string id)
        {
            if (current == null)
                return;
            // Picking a channel stores its id in the working copy and closes the popup at once.
            current.ChannelId = id;
            if (PopupControl.OwnerEdit != null)
                PopupControl.OwnerEdit.ClosePopup();
        }
    }

    /// <summary>
    /// Grid cell editor for colours, offering the given colours as the dialog's custom colours.
    /// </summary>
    public class RepositoryItemColorComboEdit : RepositoryItemColorEdit
    {
        private Color[] colors = new Color[0];

        public Color[] Colors
        {
            get { return colors; }
            set { colors = value ?? new Color[0]; }
        }
    }
}
