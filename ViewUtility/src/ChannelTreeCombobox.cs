/*
 * A combo whose drop-down is the host's channel tree. Choosing a node maps its tree id to a
 * channel id, or to a caller-given id for special entries. It then updates the image and text,
 * closes the drop-down and raises ValueChanged. Setting ChannelId from code only updates the
 * display and raises no event.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using qualelia.Client.Data;
using qualelia.Client.View;

namespace qualelia.View.Utility
{
    /// <summary>
    /// A combo that drops down the host's channel tree and shows the chosen channel's image and
    /// display name. Special (non-channel) entries can be added with their own id.
    /// </summary>
    public class ChannelTreeCombobox : CustomCombo
    {
        private class SpecialNode
        {
            public string Id;
            public string Text;
            public Image Image;
        }

        protected IChannelTree tree;
        protected string channelId;
        protected string treeId;
        private IChannelIdParser parser;
        /// <summary>
        /// Keyed by the tree's id for the special node, or by the caller's id when there is no tree
        /// or it returns no id; a repeated key replaces the entry.
        /// </summary>
        private Dictionary<string, SpecialNode> specialNodes = new Dictionary<string, SpecialNode>();

        public ChannelTreeCombobox(IViewHost2 host)
        {
            ReadOnly = true;
            channelId = "";
            tree = host.CreateChannelTree();
            if (tree != null)
                tree.AfterSelect += new ChannelNodeEventHandler(tree_AfterSelect);
            IViewHost3 h3 = host as IViewHost3;
            if (h3 != null)
                parser = h3.GetService(typeof(IChannelIdParser)) as IChannelIdParser;
        }

        public IChannelTree Tree
        {
            get { return tree; }
        }

        public string ChannelId
        {
            get { return channelId; }
            set
            {
                channelId = value;
                UpdateDisplay(value);
            }
        }

        /// <summary>
        /// Adds an entry to the tree which is not a channel; choosing it sets ChannelId to id.
        /// </summary>
        public void AddSpecialNode(string id, string text, Image image)
        {
            string nodeId = tree == null ? null : tree.AddSpecialNode(text, image);
            specialNodes[nodeId ?? id] = new SpecialNode() { Id = id, Text = text, Image = image };
        }

        protected override Control GetDropDownControl()
        {
            return tree == null ? null : tree.Control;
        }

        private void tree_AfterSelect(IChannelTree sender, string id)
        {
            string oldValue = Value;
            SpecialNode special;
            // A selected special node yields the id given to AddSpecialNode; any other node's id
            // is taken as the channel id.
            channelId = specialNodes.TryGetValue(id, out special) ? special.Id : id;
            UpdateDisplay(channelId);
            CloseDropDown();
            // oldValue and Value are the displayed texts, not channel ids.
            OnValueChanged(oldValue, Value);
        }

        /// <summary>Shows image and name of the given id.</summary>
        protected virtual void UpdateDisplay(string id)
        {
            // Special entries win over channel lookup; a null or empty id matches a special entry
            // whose id is also null or empty, so an entry can stand for "no channel".
            foreach (KeyValuePair<string, SpecialNode> pair in specialNodes)
            {
                if (pair.Value.Id == id || (string.IsNullOrEmpty(id) && string.IsNullOrEmpty(pair.Value.Id)))
                {
                    displayImage = pair.Value.Image;
                    Value = pair.Value.Text;
                    // treeId keeps the tree's key of the shown entry, which for a special node
                    // differs from the channel id.
                    treeId = pair.Key;
                    return;
                }
            }
            treeId = id;
            if (string.IsNullOrEmpty(id))
            {
                displayImage = null;
                Value = "";
            }
            else if (parser != null)
            {
                displayImage = parser.GetImage(id);
                Value = parser.GetDisplayName(id);
            }
            else
            {
                displayImage = null;
                Value = id;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && tree != null)
                tree.AfterSelect -= new ChannelNodeEventHandler(tree_AfterSelect);
            base.Dispose(disposing);
        }
    }
}
