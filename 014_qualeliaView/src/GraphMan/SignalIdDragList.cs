/*
 * Collects the ids of dragged signals and, on drop, registers them with the data provider and
 * places them in the graph view. When a channel-id parser is available, ids are split into vector
 * and other channels; each vector channel is dropped on its own, while two or more other channels
 * are arranged by the drop target and the Shift/Ctrl keys. AddRange must fill the two lists before
 * OnDrop reads them.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using qualelia.Client;
using qualelia.View.Common;
using qualelia.Client.Data;
using qualelia.Client.View;

namespace qualelia.View.GraphMan
{
	class SignalIdDragList : IDragDropObject
	{
		List<string> channelIds;
		List<string> vectorChannelIds;
        IViewHost viewHost;
		public SignalIdDragList(IViewHost viewHost)
		{
			this.viewHost = viewHost;
			channelIds = new List<string>();
			vectorChannelIds = new List<string>();
        }
		
		/// <summary>
		/// With no parser, every id lands in channelIds, so none is handled as a vector channel.
		/// </summary>
		public void AddRange(string[] ids)
		{
			IChannelIdParser idParser = GraphManViewPlugin.GetChannelIdParser(viewHost);
			if (idParser == null)
				channelIds.AddRange(ids);
			else
			{
				foreach (string id in ids)
				{

					if (idParser.GetChannelType(id) == ChannelType.Vector)
						vectorChannelIds.Add(id);
					else
						channelIds.Add(id);
				}
			}
		}

		public void OnDrop(object dropOver, int position, System.Drawing.Point dropPoint)
		{
			if (vectorChannelIds.Count > 0)
			{
				// The returned infos are read by index alongside vectorChannelIds, so infos[i]
				// must belong to vectorChannelIds[i].
				IChannelInfo[] infos = viewHost.DataProvider.AddReferences(vectorChannelIds.ToArray());

				for (int i = 0; i < vectorChannelIds.Count; i++)
					DropChannel(vectorChannelIds[i], infos[i], dropOver, position, dropPoint);
			}

			// Runs even when channelIds is empty. A single id skips all modifier-key handling
			// below.
			IChannelInfo[] channelInfos = viewHost.DataProvider.AddReferences(channelIds.ToArray());
			
			if (channelIds.Count == 1)
				DropChannel(channelIds[0], channelInfos[0], dropOver, position, dropPoint);
			else if (channelIds.Count > 1)
			{
				// The keys are read at drop time. When both keys are held, the manager branch
				// tests shift first, so shift wins there.
				bool shift = ((Control.ModifierKeys & Keys.Shift) == Keys.Shift);
				bool ctrl = ((Control.ModifierKeys & Keys.Control) == Keys.Control);
				if (dropOver is GraphManager)
				{
					GraphManager gManager = (GraphManager)dropOver;
					
					if (!shift && !ctrl)
					{
						for (int i = 0; i < channelIds.Count; i++)
							DropChannel(channelIds[i], channelInfos[i], dropOver, position, dropPoint);
					}
					else
					{
						//make position correct
						dropPoint = gManager.PointToClient(dropPoint);
						// The passed position is replaced by the graph index under the drop point,
						// after converting that point to client coordinates.
						position = gManager.GetGraphIndexFromPoint(dropPoint.X, dropPoint.Y);

						List<ChannelRef> analogs = new List<ChannelRef>(channelIds.Count);
						List<ChannelRef> digitals = new List<ChannelRef>(channelIds.Count);
						for (int i = 0; i < channelIds.Count; i++)
						{
							ChannelRef cr = ChannelRef.CreateChannelRef(channelIds[i], viewHost, channelInfos[i]);
							if (cr.Digital)
								digitals.Add(cr);
							else
								analogs.Add(cr);
						}
						//create new graph at position
						Graph graph = gManager.CreateGraph(GraphType.YT, position);
						// Shift puts all analogs, then all digitals, on one shared axis scaled
						// -10000 to 10000.
						if (shift)//new axis for each analog
						{
							YAxis axis = new YAxis(graph, new ScaleDouble(-10000.0, 10000.0));
							if (analogs.Count > 0)
								axis.AddChannels(analogs, -1);
							if (digitals.Count > 0)
								axis.AddChannels(digitals, -1);
						}
						else if (ctrl)
						{
							// Ctrl puts the digitals on one axis scaled 0 to 1 and gives each
							// analog its own -10000 to 10000 axis. For example, 3 analogs and 2
							// digitals make 4 axes.
							if (digitals.Count > 0)
							{
								YAxis axis = new YAxis(graph, new ScaleDouble(0.0, 1.0));
								axis.AddChannels(digitals, -1);
							}
							foreach (ChannelRef chRef in analogs)
							{
								YAxis axis = new YAxis(graph, new ScaleDouble(-10000.0, 10000.0));
								axis.AddChannel(chRef, -1);
							}
						}
					}
				}
				else if (dropOver is Graph)
				{
					List<ChannelRef> analogs = new List<ChannelRef>(channelIds.Count);
					List<ChannelRef> digitals = new List<ChannelRef>(channelIds.Count);
					for (int i = 0; i < channelIds.Count; i++)
					{
						ChannelRef cr = ChannelRef.CreateChannelRef(channelIds[i], viewHost, channelInfos[i]);
						if (cr.Digital)
							digitals.Add(cr);
						else
							analogs.Add(cr);
					}
					Graph graph = (Graph)dropOver;
					YAxis digitalAxis = graph.yAxises[0];//the first axis is always the axis digital channels fit on
					if (digitalAxis != null && digitals.Count > 0)
						digitalAxis.AddChannels(digitals, -1);
					// Shift puts all analogs on one new axis; otherwise each analog gets its own
					// axis, so 3 analogs add 3 axes.
					if (analogs.Count > 0)
					{
						if (shift)
						{
							YAxis axis = new YAxis(graph, new ScaleDouble(-10000.0, 10000.0));
							axis.AddChannels(analogs, -1);
						}
						else
						{
							foreach (ChannelRef chRef in analogs)
							{
								YAxis axis = new YAxis(graph, new ScaleDouble(-10000.0, 10000.0));
								axis.AddChannel(chRef, -1);
							}
						}
					}
				}
				else if ((dropOver is YAxis) || (dropOver is ChannelRef))
				{
					// Position -1 is passed whatever position the drop reported.
					for (int i = 0; i < channelIds.Count; i++)
						DropChannel(channelIds[i], channelInfos[i], dropOver, -1, dropPoint);
				}
			}
		}

		/// <summary>
		/// Wraps the id and its info in a ChannelRef and lets that ref carry out the drop on the
		/// target.
		/// </summary>
		private void DropChannel(string id, IChannelInfo info, object dropOver, int position, Point dropPoint)
		{
			ChannelRef cRef = ChannelRef.CreateChannelRef(id, viewHost, info);
			cRef.OnDrop(dropOver, position, dropPoint);
		}
	}
}
