/*
 * Lets the user choose the digital channel that a command button pulses, using a channel tree
 * combo box that replaces the placeholder combo box from the designer. A special node stands for
 * no channel. It maps to an empty PulseDigChannelID when saving, and an empty or null id maps back
 * to it when loading.
 */
using System.Windows.Forms;
using qualelia.Client.Data;
using qualelia.View.Utility;
using qualelia.Client.View.Plr.Properties;

namespace qualelia.Client.View.Plr.ViewObjects
{
    internal partial class CommandButtcalraZoDigChannel : UserControl, ICommandButtonSettingsControl
    {
        /// <summary>
        /// This sentinel is the channel id of the special node that means no channel is assigned.
        /// </summary>
        private const string InvalidId = "unassigned";

        private ChannelTreeCombobox cbSignal;

        public CommandButtcalraZoDigChannel(IViewHost host)
        {
            InitializeComponent();

            cbSignal = new ChannelTreeCombobox(host as IViewHost2);
                                  
            // The tree lists digital measurement channels of all clients.
            cbSignal.Tree.Filter = ChannelTreeFilter.ShowDigital | ChannelTreeFilter.AllClients | ChannelTreeFilter.ShowMeasurement;
            cbSignal.AddSpecialNode(InvalidId, Resources.Unassigned, Resources.Delete);

            // The new box takes the placeholder's position, size and anchoring. The placeholder is
            // then detached and disposed, so only cbSignal stays on the page.
            cbSignal.Location = cbDummy.Location;
            cbSignal.Size = cbDummy.Size;
            cbSignal.Anchor = cbDummy.Anchor;

            cbDummy.Parent.Controls.Add(cbSignal);
            cbDummy.Parent = null;
            cbDummy.Dispose();
        }

        #region ICommandButtonSettingsControl Members

        public void LoadSettings(CommandButtonSettings settings)
        {
            // A null or empty id selects the unassigned node instead of looking up a channel.
            if (string.IsNullOrEmpty(settings.PulseDigChannelID))
            {
                cbSignal.ChannelId = InvalidId;
                return;
            }

            cbSignal.ChannelId = settings.PulseDigChannelID;            
        }

        public void SaveSettings(CommandButtonSettings settings)
        {
            // The sentinel is never saved. It becomes an empty string, which LoadSettings turns
            // back into the unassigned node.
            if (cbSignal.ChannelId == InvalidId)
            {
                settings.PulseDigChannelID = "";
                return;
            }

            settings.PulseDigChannelID = cbSignal.ChannelId;
        }

        public Control SettingsControl
        {
            get { return this; }
        }

        #endregion
    }
}
