/*
 * Puts a host-created channel tree inside a DevExpress popup editor so grid cells can pick a
 * channel id. When the popup opens, the cell value is mapped to a tree selection, through a
 * special node if one matches, and the tree's select and double-click events are hooked; the first
 * accepted selection unhooks them and closes the popup. On close, the selected id, or a matching
 * special node's value, becomes the cell value; display text comes from the special node or the
 * host's id parser. Special nodes are extra tree entries that stand for arbitrary string values.
 */
using System.Collections.Generic;

using System.Windows.Forms;

using qualelia.Client.View;
using qualelia.Client.Data;


namespace qualelia.Utility.Controls.Grid
{
	class GridChannelEditor
	{
		private IViewHost3 host;
		private IChannelIdParser parser;
		private IChannelTree channelTree;
		private DevExpress.XtraEditors.Repository.RepositoryItemPopupContainerEdit editor;
		/// <summary>
		/// Set when the tree did not take the restored selection, so the next non-null selection
		/// event is swallowed instead of closing the popup.
		/// </summary>
		private bool bIgnoreFirst = false;

		/// <summary>
		/// Links a tree-assigned id to the cell value and text it represents.
		/// </summary>
		private class SpecialNode
		{
			public string DisplayText;
			public System.Drawing.Image Image;
			public string Value;
			public string ChannelId;

			public SpecialNode(string displayText, System.Drawing.Image image, string value, string channelId)
			{
				DisplayText = displayText; Image = image; Value = value; ChannelId = channelId;
			}
		}
		private List<SpecialNode> specialNodes;

		#region constructor & init functions
		public GridChannelEditor(IViewHost3 host)
		{
            specialNodes = new List<SpecialNode>();
			// With a null host only the list exists: AddSpecialNode does nothing, Editor is null
			// and Dispose returns early.
			if (host == null) return;
			this.host = host;
			// The as-cast yields null when the service is absent; display text for non-special
			// values depends on it.
			this.parser = (host.GetService(typeof(IChannelIdParser)) as IChannelIdParser);

			channelTree = host.CreateChannelTree();
            channelTree.MultiSelect = false;

			DevExpress.XtraEditors.PopupContainerControl popup = new DevExpress.XtraEditors.PopupContainerControl();

			channelTree.Control.Dock = DockStyle.Fill;
			popup.Controls.Add(channelTree.Control);
			// Height is fixed here; the width is set each time the popup opens.
			popup.Height = 300;

			editor = new DevExpress.XtraEditors.Repository.RepositoryItemPopupContainerEdit();
			editor.ShowPopupCloseButton = false;
			editor.PopupControl = popup;
			editor.QueryPopUp += editor_QueryPopUp;
			editor.QueryResultValue += editor_QueryResultValue;
			editor.QueryDisplayText += editor_QueryDisplayText;
		
		}
		#endregion

		#region Special Nodes
		public void AddSpecialNode(string value, string displayText, System.Drawing.Image image)
		{
			if (channelTree == null) return;

			// The tree assigns the id, which is kept to translate a selection back into the value.
			string id = channelTree.AddSpecialNode(displayText, image);
			specialNodes.Add(new SpecialNode(displayText, image, value, id));
		}

		private SpecialNode GetSpecialNodeFromId(string id)
		{
			// Find returns the first match or null, so duplicates resolve to the earliest added
			// node.
			return specialNodes.Find(n => n.ChannelId == id);
		}
		private SpecialNode GetSpecialNodeFromValue(string value)
		{
			return specialNodes.Find(n => n.Value == value);
		}
		#endregion
		#region properties
		public IChannelTree Tree
		{
			get
			{
				return channelTree;
			}
		}
		public DevExpress.XtraEditors.Repository.RepositoryItem Editor
		{
			get
			{
				return editor;
			}
		}
		#endregion

		#region event handlers form channel tree and editor controls
		/// <summary>
		/// Shared by AfterSelect and DoubleClick; it unhooks itself before closing, so it acts once
		/// per opening.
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
			DevExpress.XtraEditors.PopupBaseEdit edit = editor.PopupControl.OwnerEdit;
			if (edit != null)
				edit.ClosePopup();
		}

		void editor_QueryPopUp(object sender, System.ComponentModel.CancelEventArgs e)
		{
			DevExpress.XtraEditors.PopupContainerEdit edit = sender as DevExpress.XtraEditors.PopupContainerEdit;
			string value = edit.EditValue as string;

			//try to find corresponding special node from the EditValue
			SpecialNode node = GetSpecialNodeFromValue(value);
			if (node != null)
				value = node.ChannelId;

			//restore the selected channel
			channelTree.SelectedChannel = value;
			// An unknown or null value leaves the tree's selection different, so the flag is
			// raised.
			bIgnoreFirst = channelTree.SelectedChannel != value;

			//handle channelTree events
			channelTree.Control.Parent.Width = edit.Width - 1;
			// Removing before adding keeps one subscription when the popup reopens without a
			// selection having closed it.
			channelTree.AfterSelect -= channelTree_AfterSelect;
			channelTree.DoubleClick -= channelTree_AfterSelect;
			channelTree.AfterSelect += channelTree_AfterSelect;
			channelTree.DoubleClick += channelTree_AfterSelect;
		}

		/// <summary>
		/// With nothing selected, e.Value is left as it was.
		/// </summary>
		void editor_QueryResultValue(object sender, DevExpress.XtraEditors.Controls.QueryResultValueEventArgs e)
		{
			//try to find corresponding special node from selected id
			SpecialNode node = GetSpecialNodeFromId(channelTree.SelectedChannel);
			if (node != null)
				e.Value = node.Value;
			else
				if (channelTree.SelectedChannel != null)
                    e.Value = channelTree.SelectedChannel;
		}

		void editor_QueryDisplayText(object sender, DevExpress.XtraEditors.Controls.QueryDisplayTextEventArgs e)
		{
			string value = e.EditValue as string;
			if (value != null)
			{
				//try to find corresponding special node from the EditValue
				SpecialNode node = GetSpecialNodeFromValue(value);
				e.DisplayText = (node != null) ? node.DisplayText : parser.GetDisplayName(value);
			}
			else
				e.DisplayText = "";
		}
		#endregion

		public void Dispose()
		{
			if (editor == null)
				return;
			editor.PopupControl.Dispose();
			editor.Dispose();
		}
	}
}
