/*
 * Provides a trend graph that plots one channel on a single 0 to 1 Y axis and carries a colour
 * axis scaled 0 to 100. It can also hold two optional zone channels, begin and end, each kept as
 * an id plus the channel object resolved from it. Setting a zone id releases the old data-provider
 * reference and acquires a new one through UpdateChannel, and OnRemove releases both references
 * when channels are disposed. The colour axis follows the base graph's layout, end-layout, removal
 * and auto-scale steps, and it is the only axis refreshed by UpdateDynamicScales. XML save and
 * load write and read a Config2D element and a ColorAxis element after the base graph data.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using qualelia.Utility;
using Data = qualelia.Client.Data;
using qualelia.View.Utility;
using qualelia.Client.Data;

namespace qualelia.View.GraphMan
{
	public class Graph2D : Graph
	{
		protected IChannelInfo beginZone, endZone;
		protected string beginZoneId, endZoneId;

		ColorAxis colorAxis;

		PrefGraph2D config2D;

		private Graph2DContent Content2D
		{
			get
			{
				return (Graph2DContent)base.content;
			}
		}

		public ColorAxis ColorAxis
		{
			get
			{
				return colorAxis;
			}
		}

		public PrefGraph2D Config2D
		{
			get
			{
				return config2D;
			}
			set
			{
				// Stores value.Clone() rather than the passed instance, so later edits to the
				// caller's object do not reach this graph.
				config2D = value.Clone();
			}
		}


		public IChannelInfo BeginZone
		{
			get
			{
				return beginZone;
			}
		}

		public IChannelInfo EndZone
		{
			get
			{
				return endZone;
			}
		}


		public string BeginZoneId
		{
			get
			{
				return beginZoneId;
			}
			set
			{
				// An unchanged id returns early, so the data provider reference is not released
				// and acquired again.
				if (beginZoneId == value)
					return;
				beginZoneId = value;
				UpdateChannel(beginZoneId, ref beginZone);
			}
		}

		public string EndZoneId
		{
			get
			{
				return endZoneId;
			}
			set
			{
				if (endZoneId == value)
					return;
				endZoneId = value;
				UpdateChannel(endZoneId, ref endZone);
			}
		}

		public Graph2D(GraphManager manager, XAxis xAxis)
			: this(manager, xAxis, -1)
		{
		}

		public Graph2D(GraphManager manager, XAxis xAxis, int pos) 
			: base(manager, xAxis, GraphType.T2D, pos)
		{
			config2D = Preferences.Graph2D;

			AddYAxis(new YAxis2D(new ScaleDouble(0, 1)));
			colorAxis = new ColorAxis(this, new ScaleDouble(0.0,100));
			beginZone = null;
			endZone = null;
			beginZoneId = Util.InvalidId;
			endZoneId = Util.InvalidId;
		}

		protected override void CreateContent()
		{
			// The content control is created and added to the manager only once, while layout is
			// suspended; UpdateLayout still runs on every call.
			if(_content == null)
			{
				manager.SuspendLayout();
				_content = new Graph2DContent(this);
				manager.Controls.Add(content);
				manager.ResumeLayout(false);
			}
			
			_content.UpdateLayout();
		}

		public override int OnLayoutPhase1(Graphics gfx, Rectangle rectGraph, Size sizeFont, ref int barsWidth)
		{
			int axisWidth = base.OnLayoutPhase1(gfx, rectGraph, sizeFont, ref barsWidth);
			// The colour axis width is added to the width from the base axes, so the plot area
			// leaves room for both.
			axisWidth += colorAxis.OnLayout(gfx, rectAll, rectInner);
			return axisWidth;
		}

		public override void OnLayoutPhase2(Graphics gfx, int axisWidth, Size sizeFont, int barsWidth)
		{
			base.OnLayoutPhase2(gfx, axisWidth, sizeFont, barsWidth);
			
			int pos = 0;
			// Places the colour axis right next to the first Y axis, on its outer side. For
			// example, with LeftToRight, a Y axis at X = 40 and a colour axis 20 wide, pos = 40 -
			// 20 = 20.
			switch (manager.LayoutType)
			{
				case LayoutType.LeftToRight:
					pos = yAxises[0].RectAll.X - colorAxis.RectAll.Width;
					break;
				case LayoutType.RightToLeft:
					pos = yAxises[0].RectAll.Right;
					break;
				case LayoutType.TopToBottom:
					pos = yAxises[0].RectAll.Top - colorAxis.RectAll.Height;
					break;
				case LayoutType.BottomToTop:
					pos = yAxises[0].RectAll.Bottom;
					break;
			}
			Rectangle rect = colorAxis.RectAll;
			// Only the coordinate along the layout direction is replaced; the other coordinate and
			// the size come from the colour axis's own layout.
			if (manager.IsLayoutHorizontal)
				rect.X = pos;
			else
				rect.Y = pos;
			colorAxis.RectAll = rect;
		}

		public override void OnEndLayout()
		{
			base.OnEndLayout();
			colorAxis.OnEndLayout();
		}

		public override void OnRemove(bool bDisposeChannels)
		{
			colorAxis.OnRemove();
			// Only the references are released here; beginZoneId and endZoneId keep their values.
			if (bDisposeChannels)
			{//remove references to channel reader
				if (beginZone != null)
				{
					manager.DataProvider.RemoveReferences(new string[] {beginZone.Id});
					beginZone = null;
				}
				if (endZone != null)
				{
					manager.DataProvider.RemoveReferences(new string[] {endZone.Id});
					endZone = null;
				}
			}
			base.OnRemove(bDisposeChannels);
		}

		protected override Graph CreateCopy(GraphManager newManager, int newPosition)
		{
			// The fields are assigned directly rather than through the setters, so UpdateChannel
			// is not called and the copy shares the same zone channel objects. Only the first
			// channel of the first Y axis is copied.
			Graph2D graphNew = newManager.CreateGraph(GraphType, newPosition) as Graph2D;
			graphNew.GraphConfig = this.GraphConfig;
			graphNew.Config2D = this.Config2D;
			graphNew.yAxises[0].AddChannel(yAxises[0].channelRefs[0], -1);
			graphNew.yAxises[0].Unzoomed = yAxises[0].Unzoomed;
			graphNew.ColorAxis.ColorList = ColorAxis.ColorList;
			graphNew.ColorAxis.Unzoomed = ColorAxis.Unzoomed;
			graphNew.beginZoneId = beginZoneId;
			graphNew.beginZone = beginZone;
			graphNew.endZoneId = endZoneId;
			graphNew.endZone = endZone;
			return graphNew;
		}

		public override void AutoScale()
		{
			base.AutoScale();
			colorAxis.AutoScale();
		}

		protected override void InternalSaveToXml(XmlTextWriter xmlOut)
		{
			base.InternalSaveToXml(xmlOut);
			xmlOut.WriteStartElement("Config2D");
			// Zone ids are written as BeginZone/Channel and EndZone/Channel, the layout that
			// LoadChannel reads back.
			XmlHelper.AddElement(xmlOut, "ShowCrossProfile", config2D.ShowCrossProfile);
			SaveChannel(xmlOut, "BeginZone", beginZoneId);
			SaveChannel(xmlOut, "EndZone", endZoneId);
			xmlOut.WriteEndElement();
			xmlOut.WriteStartElement("ColorAxis");
			colorAxis.SaveToXml(xmlOut);
			xmlOut.WriteEndElement();
		}

		protected override void InternalLoadFromXml(XmlNode graphNode, int version)
		{
			base.InternalLoadFromXml(graphNode, version);
			XmlNode node = graphNode["Config2D"];
			config2D.ShowCrossProfile = XmlHelper.LoadElementBool(node, "ShowCrossProfile", config2D.ShowCrossProfile);
			// These go through the property setters, so each loaded id is resolved to a channel
			// object and referenced through UpdateChannel.
			BeginZoneId = LoadChannel(node, "BeginZone");
			EndZoneId = LoadChannel(node, "EndZone");
			// Reads the ColorAxis element that InternalSaveToXml writes after Config2D.
			Axis.LoadFromXml(graphNode["ColorAxis"], manager, this, version);
		}

		protected void SaveChannel(XmlTextWriter xmlOut, string name, string id)
		{
			xmlOut.WriteStartElement(name);
			xmlOut.WriteStartElement("Channel");
			xmlOut.WriteAttributeString("Id", id);
			xmlOut.WriteEndElement();
			xmlOut.WriteEndElement();
		}

		/// <summary>
		/// Returns the Id attribute of name/Channel, or Util.InvalidId when either element is
		/// missing.
		/// </summary>
		protected string LoadChannel(XmlNode node, string name)
		{
			XmlNode n = node[name];
			if ((n != null) && (n["Channel"] != null))
			{
				string id = n["Channel"].GetAttribute("Id");
				if (id != null)
					return id;
			}
			return Util.InvalidId;
		}

		public override void GetAllChannels(List<string> channels)
		{
			base.GetAllChannels(channels);
			// Zones that are not set keep Util.InvalidId and are left out of the list.
			if (beginZoneId != Util.InvalidId)
				channels.Add(beginZoneId);
			if (endZoneId != Util.InvalidId)
				channels.Add(endZoneId);
		}

		protected void UpdateChannel(string id, ref IChannelInfo channel)
		{//do not change the order in (remove - resolve). This is checkd on the server side
			if (channel != null) //remove old
			{
				manager.DataProvider.RemoveReferences(new string[] {channel.Id});
				channel = null;
			}

			// The channel stays null when AddReferences returns null or an empty array.
			IChannelInfo[] channels = manager.DataProvider.AddReferences(new string[] {id});
			if (channels != null && channels.Length != 0)
				channel = channels[0];
		}

		public override bool UpdateDynamicScales(long timeRef)
		{
			// Only the colour axis is refreshed here, and its result becomes the graph's result.
			return colorAxis.UpdateDynamicScale(timeRef);
		}
	}
}
