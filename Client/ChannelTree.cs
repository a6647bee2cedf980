/*
 * Shows the connection's channels as a two-level tree: one node per module number, and under it
 * one node per channel whose Tag holds the channel id string. Fill rebuilds the whole tree from
 * the connection whenever Filter is set. The selection, double-click and drag handlers read ids
 * back from node Tags, and module nodes carry no Tag.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace qualelia.Client
{
    using qualelia.Client.View;

    /// <summary>The server's signals by module, filtered for analog or digital; drags channel ids.</summary>
    public class ChannelTree : TreeView, IChannelTree
    {
        private readonly ServerConnection connection;
        private ChannelTreeFilter filter = ChannelTreeFilter.Default;

        public ChannelTree(ServerConnection connection, ImageList images)
        {
            this.connection = connection;
            ImageList = images;
            AllowDrag = true;
            Fill();
            // AfterSelect is raised only when the new node holds a channel id, while
            // AfterSelectionChanged is raised for every selection, module nodes included.
            base.AfterSelect += (s, e) => { if (SelectedChannel != null) AfterSelect?.Invoke(this, SelectedChannel); AfterSelectionChanged?.Invoke(this, EventArgs.Empty); };
            NodeMouseDoubleClick += (s, e) => { if (e.Node.Tag is string id) DoubleClick?.Invoke(this, id); };
            ItemDrag += (s, e) =>
            {
                // The drag carries at most one id, because GetSelectedChannels returns only the
                // selected node's id.
                string[] ids = GetSelectedChannels();
                if (AllowDrag && ids.Length > 0)
                    DoDragDrop(new DataObject(new ChannelDragObject(ids)), DragDropEffects.Copy);
            };
        }

        public Control Control { get { return this; } }
        public bool AllowDrag { get; set; }
        public bool MultiSelect { get; set; }
        public new event ChannelNodeEventHandler AfterSelect;
        public event EventHandler AfterSelectionChanged;
        public new event ChannelNodeEventHandler DoubleClick;

        public ChannelTreeFilter Filter
        {
            get { return filter; }
            set { filter = value; Fill(); }
        }

        public string SelectedChannel
        {
            get { return SelectedNode == null ? null : SelectedNode.Tag as string; }
            set { SelectedNode = FindNode(value); }
        }

        public string[] GetSelectedChannels()
        {
            string id = SelectedChannel;
            // Yields an empty array rather than null when a module node is selected or nothing is.
            return id == null ? new string[0] : new[] { id };
        }

        public void SelectChannels(string[] channels)
        {
            SelectedChannel = channels == null ? null : channels.FirstOrDefault();
        }

        public string AddSpecialNode(string text, Image image)
        {
            // Special nodes sit at the top level beside the module nodes, where FindNode also
            // checks Tags; the next Fill clears them along with every other node.
            string id = "special:" + text;
            Nodes.Add(new TreeNode(text) { Tag = id });
            return id;
        }

        private void Fill()
        {
            Nodes.Clear();
            if (connection == null)
                return;
            foreach (var module in connection.Channels.GroupBy(c => c.Signal.Id.ModuleNr))
            {
                TreeNode moduleNode = new TreeNode("Module " + module.Key);
                foreach (ClientChannel c in module)
                {
                    // a filter without Analog/Digital (Numeric, AnalogInputs, ...) doesn't narrow by kind; Camera lists the cameras
                    bool show = (filter & ChannelTreeFilter.Camera) != 0 ? c is ClientCameraChannel
                        : (filter & ChannelTreeFilter.Default) == 0 || (filter & (c.Digital ? ChannelTreeFilter.Digital : ChannelTreeFilter.Analog)) != 0;
                    // A channel without a name is labelled with its id string, and its image index
                    // serves for both the normal and the selected state.
                    if (show)
                        moduleNode.Nodes.Add(new TreeNode(string.IsNullOrEmpty(c.Name) ? c.IdString : c.Name, c.ImageIndex, c.ImageIndex) { Tag = c.IdString });
                }
                // A module whose channels are all filtered out gets no node at all.
                if (moduleNode.Nodes.Count > 0)
                    Nodes.Add(moduleNode);
            }
            // Leaves every module node expanded after each rebuild.
            ExpandAll();
        }

        private TreeNode FindNode(string id)
        {
            // Searches the top level and one level below, the depth Fill builds, and returns the
            // first node whose Tag equals the id, or null.
            foreach (TreeNode module in Nodes)
            {
                if (Equals(module.Tag, id))
                    return module;
                foreach (TreeNode node in module.Nodes)
                    if (Equals(node.Tag, id))
                        return node;
            }
            return null;
        }
    }
}
