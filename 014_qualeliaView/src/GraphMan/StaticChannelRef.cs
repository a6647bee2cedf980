/*
 * A channel reference whose id may start with "{static}" and whose channel info is pushed in
 * through SetData rather than registered for. Name and Digital strip that prefix from the id and
 * fall back on the bare id when no channel info is present.
 */
using System;
using System.Collections.Generic;

using qualelia.Client.Data;
using qualelia.Client.View;

namespace qualelia.View.GraphMan
{
	[Serializable]
	public class StaticChannelRef : ChannelRef
	{
		internal StaticChannelRef( string id, IChannelInfo info, IViewHost viewHost )
			: base(id, info, viewHost)
		{
		}

		public static string RemoveStaticFromId(string id)
		{
			// Only a leading prefix is removed, e.g. "{static}A1" becomes "A1"; other ids come
			// back unchanged.
			if(id.StartsWith("{static}"))
			{
				return id.Remove(0, "{static}".Length);
			}
			return id;
		}

		public override string Name
		{
			get 
			{
				string channelId = RemoveStaticFromId(id);
				if(channelInfo != null && channelInfo.Channel != null && !String.IsNullOrEmpty(channelInfo.Channel.Name))
					return channelId + " " + channelInfo.Channel.Name;
				else
					return channelId;
			}
		}

		public override bool Digital
		{
			get
			{
				if (channelInfo != null && channelInfo.Channel != null)
					return channelInfo.Channel.Digital;
				else
				{
					return GraphManViewPlugin.IsDigital(RemoveStaticFromId(id));
				}
			}
		}

		protected override void RegisterData()
		{			
		}

		public void SetData(IChannelInfo info)
		{
			channelInfo = info;
			
			if (info != null)
			{
				id = info.Id;
				// Digital now reads the info just assigned, so digital channels are drawn filled.
				bFilled = Digital;
			}
			// Refreshes the legend, since Name may have changed.
			if(_axis != null)
				_axis.graph.legend.Invalidate(false);
		}

		public override void SetRealTime(bool bRealtime)
		{}
		
		protected override void  Dispose(bool disposing)
		{
			channelInfo = null;
			if (disposing)
			{
				GC.SuppressFinalize(this);			
			}
		}

		~StaticChannelRef()
		{
			Dispose(false);			
		}

		public override ChannelRef Clone()
		{
			// Display settings are copied; the channel info object is passed by reference.
			return new StaticChannelRef(id, channelInfo, host) { bFilled = bFilled, colorIndex = colorIndex, penWidth = penWidth };
		}
	}
}
