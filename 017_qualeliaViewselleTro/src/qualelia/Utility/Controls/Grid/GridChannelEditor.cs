/*
 * Supplies a DevExpress popup-container editor for grid cells whose popup is the host's channel
 * tree, with channel id strings as edit values. Special nodes are extra tree entries that map a
 * tree id to a custom edit value and display text. Opening the popup preselects the current value
 * and hooks tree selection and double-click, and a selection closes the popup. QueryResultValue
 * then turns the selected id into the edit value, and QueryDisplayText turns a value into visible
 * text. With a null host nothing is built: Editor and Tree return null and AddSpecialNode does
 * nothing.
 */
using System.Collections.Generic;

using qualelia.Utility;
using qualelia.Client.View;
using qualelia.Client.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace qualelia.Utility.Controls.Grid
{
    internal class GridChannelEditor
    {
        private IViewHost3 host;
        private IChannelIdParser parser;
        private IChannelTree channelTree;
        private RepositoryItemPopupContainerEdit editor;

        private bool bIgnoreFirst; //needed because after the QueryPopUp, the tree tries to select old value -> sends AfterSelect event

        private class SpecialNode
        {
            public string DisplayText;
            public Image Image;
            public string Value;
            public string ChannelId;

            public SpecialNode(string displayText, Image image, string value, string channelId)
            {
                this.DisplayText = displayText;
                this.Image = image;
                this.Value = value;
                this.ChannelId = channelId;
            }
        }

        private List<SpecialNode> specialNodes;

        /// <summary>
        /// The host must also implement IViewHost2, which creates the tree. The popup is 300 pixels
        /// tall, and its width is set each time it opens.
        /// </summary>
        public GridChannelEditor(IViewHost3 host)
        {
            specialNodes = new List<SpecialNode>();

            if (host == null)
                return;

            this.host = host;
            parser = host.GetService(typeof(IChannelIdParser)) as IChannelIdParser;
            channelTree = ((IViewHost2)host).CreateChannelTree();
            channelTree.MultiSelect = false;
            PopupContainerControl editorControl = new PopupContainerControl();
            channelTree.Control.Dock = DockStyle.Fill;
            editorControl.Controls.Add(channelTree.Control);
            editorControl.Height = 300;

            editor = new RepositoryItemPopupContainerEdit();
            editor.ShowPopupCloseButton = false;
            editor.PopupControl = editorControl;
            editor.QueryPopUp += new CancelEventHandler(editor_QueryPopUp);
            editor.QueryResultValue += new QueryResultValueEventHandler(editor_QueryResultValue);
            editor.QueryDisplayText += new QueryDisplayTextEventHandler(editor_QueryDisplayText);
        }

        public IChannelTree Tree
        {
            get { return channelTree; }
        }

        public RepositoryItem Editor
        {
            get { return editor; }
        }

        /// <summary>
        /// A null id or a pending ignore clears the flag and keeps the popup open. Otherwise both
        /// handlers are removed before closing, so tree events do nothing until QueryPopUp hooks
        /// them again.
        /// </summary>
        private void channelTree_AfterSelect(IChannelTree sender, string id)
        {
            if (id == null || bIgnoreFirst)
            {
                bIgnoreFirst = false;
                return;
            }
            channelTree.AfterSelect -= channelTree_AfterSelect;
            channelTree.DoubleClick -= channelTree_AfterSelect;
            PopupBaseEdit e = editor.PopupControl.OwnerEdit;
            if (e != null)
                e.ClosePopup();
        }

        /// <summary>
        /// A special value is turned into its tree id before selecting. bIgnoreFirst is set when
        /// the tree did not take the requested selection. Handlers are removed before being added,
        /// so repeated openings never subscribe twice.
        /// </summary>
        private void editor_QueryPopUp(object sender, CancelEventArgs e)
        {
            PopupContainerEdit popEdit = sender as PopupContainerEdit;
            string s = popEdit.EditValue as string;
            SpecialNode node = GetSpecialNodeFromValue(s);
            if (node != null)
                s = node.ChannelId;
            channelTree.SelectedChannel = s;
            bIgnoreFirst = (channelTree.SelectedChannel != s);
            channelTree.Control.Parent.Width = popEdit.Width - 1;
            channelTree.AfterSelect -= channelTree_AfterSelect;
            channelTree.DoubleClick -= channelTree_AfterSelect;
            channelTree.AfterSelect += channelTree_AfterSelect;
            channelTree.DoubleClick += channelTree_AfterSelect;
        }

        /// <summary>
        /// With no selection and no special node, e.Value is left as the event supplied it.
        /// </summary>
        private void editor_QueryResultValue(object sender, QueryResultValueEventArgs e)
        {
            SpecialNode node = GetSpecialNodeFromId(channelTree.SelectedChannel);
            if (node != null)
                e.Value = node.Value;
            else if (channelTree.SelectedChannel != null)
                e.Value = channelTree.SelectedChannel;
        }

        private void editor_QueryDisplayText(object sender, QueryDisplayTextEventArgs e)
        {
            string s = e.EditValue as string;
            if (s != null)
            {
                SpecialNode node = GetSpecialNodeFromValue(s);
                e.DisplayText = (node != null) ? node.DisplayText : parser.GetDisplayName(s);
            }
            else
                e.DisplayText = "";
        }

        /// <summary>
        /// Ignored when there is no tree. Lookups use List.Find, so with duplicate values or ids
        /// the first node added wins.
        /// </summary>
        public void AddSpecialNode(string value, string displayText, Image image)
        {
            if (channelTree == null)
                return;
            string id = channelTree.AddSpecialNode(displayText, image);
            specialNodes.Add(new SpecialNode(displayText, image, value, id));
        }

        private SpecialNode GetSpecialNodeFromId(string id)
        {
            return specialNodes.Find(n => n.ChannelId == id);
        }

        private SpecialNode GetSpecialNodeFromValue(string value)
        {
            return specialNodes.Find(n => n.Value == value);
        }

        /// <summary>
        /// Disposes the popup control, which holds the tree control, and then the editor.
        /// </summary>
        public void Dispose()
        {
            if (editor == null)
                return;
            editor.PopupControl.Dispose();
            editor.Dispose();
        }
    }
}
