/*
 * Tracks one channel shown in a chart. The factory creates a ChannelRef, or a vector, text or
 * static subtype picked by the id parser, and the new object registers its id with the host's data
 * provider; Dispose unregisters it along with any dynamic colour or length channel. All reads go
 * through GetData, which returns either live data or a frozen snapshot taken by
 * SetRealTime(false), and GetMinMax, GetValue and the legend formatters read from it. The yAxis
 * reference ties the object to a graph, and the drop handlers move it between graphs and axes by
 * removing it from its current axis before adding it to the target. SaveToXml and LoadFromXml
 * round-trip its display settings and the ids of its helper channels.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Xml;

using qualelia.Client.View;
using qualelia.Client.Data;
using qualelia.Utility;
using qualelia.View.Utility;
using qualelia.View.Common;

namespace qualelia.View.GraphMan
{
    /// <summary>
    /// Holds display settings (pen width, fill, colour index, visibility, legend rectangle)
    /// together with the registered channel data. Every registration made here must be balanced by
    /// Dispose, and the finalizer also calls Dispose.
    /// </summary>
    [Serializable]
    public class ChannelRef : IDisposable, IDragDropObject
    {
        /// <summary>
        /// May carry a "{static}" prefix; the prefix is kept here and stripped only when the
        /// channel type is looked up.
        /// </summary>
        protected string id;
        public Rectangle rectLegend;
        protected bool bFilled;
        protected int penWidth;
        protected YAxis _axis;
        protected IViewHost host;
        protected IChannelInfo channelInfo;
        /// <summary>
        /// Snapshot taken by SetRealTime(false); while it is non-null, GetData returns it instead
        /// of the live data.
        /// </summary>
        protected IChannelData clonedData;
        /// <summary>
        /// Stays -1 until assigned; LoadFromXml keeps the current value when no ColorIndex element
        /// is present.
        /// </summary>
        protected int colorIndex = -1;
        public bool bVisible = true;
        /// <summary>
        /// Util.InvalidId means no dynamic colour channel; IsUsingDynamicColor, SaveToXml and
        /// GetAllChannels all test against it.
        /// </summary>
        protected string dynamicColorId = Util.InvalidId;
        protected string lengthChannelId = Util.InvalidId;

        /// <summary>
        /// Creates a new ChannelRef or derived object depending on which type the specified channel has.
        /// </summary>
        /// <param name="id">id of the channel</param>
        /// <param name="viewHost">viewHost</param>
        /// <returns></returns>
        public static ChannelRef CreateChannelRef(string id, IViewHost viewHost)
        {
            // Passing null info makes the constructor register the id with the data provider
            // itself.
            return CreateChannelRef(id, viewHost, null);
        }

        /// <summary>
        /// Creates a new ChannelRef for the channel.
        /// </summary>
        /// <param name="id">id of the channel</param>
        /// <param name="viewHost">viewHost</param>
        /// <returns></returns>
        public static ChannelRef CreateChannelRef(string id, IViewHost viewHost, IChannelInfo info)
        {
            // Stays Analog when no parser is available, so the result is then a plain or static
            // ChannelRef.
            ChannelType type = ChannelType.Analog;
            bool bStatic = id.StartsWith("{static}");
            IChannelIdParser parser = GraphManViewPlugin.GetChannelIdParser(viewHost);
            if (parser != null)
            {
                string sId = id;
                // The parser is asked about the bare id, so "{static}X" resolves to the type of X.
                if (bStatic)
                    sId = StaticChannelRef.RemoveStaticFromId(id);
                type = parser.GetChannelType(sId);
            }
            // Vector and text types take precedence over the static prefix; such objects receive
            // the id with its prefix still attached.
            switch (type)
            {
                case ChannelType.VECTOR2D:
                    return new VectorChannelRef(id, info, viewHost);
                case ChannelType.Text:
                    return new TextChannelRef(id, info, viewHost);
                default:
                    if (bStatic)
                        return new StaticChannelRef(id, info, viewHost);
                    else
                        return new ChannelRef(id, info, viewHost);
            }
        }

        /// <summary>
        /// Either adopts info that the caller has already registered or registers the id through
        /// the virtual RegisterData. channelInfo must be set before Digital is read below, because
        /// Digital prefers the channel's own flag.
        /// </summary>
        protected ChannelRef(string id, IChannelInfo info, IViewHost viewHost)
        {
            this.id = id;
            host = viewHost;
            _axis = null;
            if (info != null)
                channelInfo = info;
            else
                RegisterData();

            PrefGraph prefs = Preferences.Graph;
            if (Digital)
            {
                bFilled = prefs.DigitalFilled;
                penWidth = prefs.DigitalPenWidth;
            }
            else
            {
                bFilled = prefs.AnalogFilled;
                penWidth = prefs.AnalogPenWidth;
            }

            // Starts from the preference value; LoadFromXml may overwrite it later.
            lengthRes = Preferences.PlrXAxis.LengthResolution;
        }

        /// <summary>
        /// Gets the name of the channel that is refered.
        /// </summary>
        /// <value>The name of the channel.</value>
        public virtual string Name
        {
            get
            {
                // Without a parser the raw id, including any "{static}" prefix, is shown.
                string sName = id;
                IChannelIdParser parser = GraphManViewPlugin.GetChannelIdParser(host);
                if (parser != null)
                    sName = parser.GetDisplayName(id);
                return sName;
            }
        }

        /// <summary>
        /// Gets the unit of the channel that is refered.
        /// </summary>
        /// <value>The unit of the channel.</value>
        public string Unit
        {
            get
            {
                // Returns String.Empty rather than null, which LegendString and GetLegendText rely
                // on when they compare against String.Empty.
                if (channelInfo != null && channelInfo.Channel != null)
                    return channelInfo.Channel.Unit;
                else
                    return String.Empty;
            }
        }

        /// <summary>
        /// Gets the id.
        /// </summary>
        /// <value>The id.</value>
        public string Id
        {
            get
            {
                return id;
            }
        }

        /// <summary>
        /// Determines whether this channel is digital.
        /// </summary>
        public virtual bool Digital
        {
            get
            {                
                // The fallback lets Digital work before or without a successful registration.
                if (channelInfo != null && channelInfo.Channel != null)
                    return channelInfo.Channel.Digital;
                else
                    return GraphManViewPlugin.IsDigital(id);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is valid.
        /// </summary>
        /// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
        public virtual bool Valid
        {
            get
            {
                return channelInfo != null && channelInfo.Valid;
            }
        }

        /// <summary>
        /// Gets the index of the image.
        /// </summary>
        /// <value>The index of the image.</value>
        public virtual int ImageIndex
        {
            get
            {
                // Without a channel object, digital channels get image 1 and analog channels get
                // image 0.
                if (channelInfo != null && channelInfo.Channel != null)
                    return channelInfo.Channel.ImageIndex;
                else
                    if (Digital)
                        return 1;
                    else
                        return 0;
            }
        }

        public virtual bool IsVector
        {
            get
            {
                return false;
            }
        }

        public virtual bool IsText
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Adds one reference for id; Dispose removes it again.
        /// </summary>
        protected virtual void RegisterData()
        {
            channelInfo = RegisterData(id, host.DataProvider);
        }

        /// <summary>
        /// AddReferences takes an array, and only its first result is used. A null or empty result
        /// yields null, which leaves Valid false and makes GetData return null.
        /// </summary>
        public static IChannelInfo RegisterData(string id, IDataProvider dataProvider)
        {
            IChannelInfo[] chanlist = dataProvider.AddReferences(new string[] { id });
            if (chanlist != null && chanlist.Length > 0)
                return chanlist[0];
            else
                return null;
        }
        public static void UnregisterData(string id, IDataProvider dataProvider)
        {
            dataProvider.RemoveReferences(new string[] { id });
        }

        /// <summary>
        /// Returns null once channelInfo is null, including after Dispose, even if a snapshot is
        /// still held.
        /// </summary>
        public IChannelData GetData()
        {
            if (channelInfo == null)
                return null;
            if (clonedData == null)
                return channelInfo.Data;
            else
                return clonedData;
        }

        /// <summary>
        /// Passing true drops both snapshots so reads go live. Passing false snapshots only what is
        /// not yet frozen, so repeated calls keep the first snapshot. The colour data is frozen
        /// only if a colour channel is registered at that moment.
        /// </summary>
        public virtual void SetRealTime(bool bRealtime)
        {
            if (channelInfo == null)
                return;
            if (bRealtime)
            {
                clonedData = null;
                clonedColorData = null;
            }
            else
            {
                if (clonedData == null)
                    clonedData = channelInfo.CloneData();
                if (clonedColorData == null && colorChannel != null)
                    clonedColorData = colorChannel.CloneData();
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion

        /// <summary>
        /// Removes the reference for the main id and for the colour and length channels, each of
        /// which was added through RegisterData. Finalization is suppressed only on the explicit
        /// Dispose path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            UnregisterData(id, host.DataProvider);
            channelInfo = null;

            if (colorChannel != null)
            {
                UnregisterData(colorChannel.Id, host.DataProvider);
                colorChannel = null;
            }
            if (lengthChannel != null)
            {
                UnregisterData(lengthChannel.Id, host.DataProvider);
                lengthChannel = null;
            }
            host = null;

            if (disposing)
                GC.SuppressFinalize(this);
        }

        ~ChannelRef()
        {
            Dispose(false);
        }

        #region SelfColors support

        /// <summary>
        /// colorChannel is registered from DynamicColorId; clonedColorData is its frozen copy,
        /// which SetRealTime manages.
        /// </summary>
        protected IChannelInfo colorChannel = null;
        protected IChannelData clonedColorData = null;
        public bool IsUsingDynamicColor
        {
            get
            {
                return dynamicColorId != Util.InvalidId;
            }
        }

        public string DynamicColorId
        {
            get
            {
                return dynamicColorId;
            }
            // Does nothing when the value is unchanged. Otherwise it drops the colour snapshot, so
            // colour reads stay live until SetRealTime(false) runs again, then swaps the
            // registration. When the graph's x axis is a PlrLengthAxis, it also asks that axis to
            // remove its length-based data for this channel.
            set
            {
                if (dynamicColorId == value)
                    return;
                dynamicColorId = value;
                clonedColorData = null;
                if (colorChannel != null)
                {
                    UnregisterData(colorChannel.Id, host.DataProvider);
                    colorChannel = null;
                }
                if (dynamicColorId != Util.InvalidId)
                    colorChannel = RegisterData(dynamicColorId, host.DataProvider);
                if (yAxis != null && yAxis.graph != null)
                {
                    PlrLengthAxis plrAxis = yAxis.graph.xAxis as PlrLengthAxis;
                    if (plrAxis != null)
                        plrAxis.RemoveLengthBasedData(this);
                }
            }
        }

        /// <summary>
        /// Returns null unless the channel sits on an axis whose manager is in PlrMode; a snapshot
        /// is preferred over live data.
        /// </summary>
        public IChannelData GetDynamicColorData()
        {
            if (yAxis == null || !yAxis.graph.manager.PlrMode)
                return null;
            if (clonedColorData != null)
                return clonedColorData;
            else
                if (colorChannel != null)
                    return colorChannel.Data;
                else
                    return null;
        }

        #endregion

        #region PLR support

        /// <summary>
        /// Kept as a float but written to XML as a double.
        /// </summary>
        protected float lengthRes;
        public float LengthResolution
        {
            get
            {
                return lengthRes;
            }
            set
            {
                lengthRes = value;
            }
        }

        protected IChannelInfo lengthChannel = null;
        public string LengthChannelId
        {
            get
            {
                return lengthChannelId;
            }
            // Follows the same pattern as DynamicColorId: no-op on an equal value, swap of the
            // registration, and clearing of the PlrLengthAxis data. No snapshot exists for length
            // data.
            set
            {
                if (lengthChannelId == value)
                    return;
                lengthChannelId = value;
                if (lengthChannel != null)
                {
                    UnregisterData(lengthChannel.Id, host.DataProvider);
                    lengthChannel = null;
                }
                if (lengthChannelId != Util.InvalidId)
                    lengthChannel = RegisterData(lengthChannelId, host.DataProvider);
                if (yAxis != null && yAxis.graph != null)
                {
                    PlrLengthAxis plrAxis = yAxis.graph.xAxis as PlrLengthAxis;
                    if (plrAxis != null)
                        plrAxis.RemoveLengthBasedData(this);
                }
            }
        }

        /// <summary>
        /// Always returns live data; SetRealTime never freezes the length channel.
        /// </summary>
        public IChannelData GetLengthChannelData()
        {
            if (yAxis == null)
                return null;
            if (lengthChannel != null)
                return lengthChannel.Data;
            else
                return null;
        }

        #endregion

        /// <summary>
        /// Gets the min max.
        /// </summary>
        /// <param name="bAddMargin">if set to <c>true</c> [b add margin].</param>
        /// <returns></returns>
        public PointF GetMinMax(TimeRange range, bool bAddMargin)
        {
            bool dataAv;
            return GetMinMax(range, bAddMargin, out dataAv);
        }

        /// <summary>
        /// Gets the min max.
        /// </summary>
        /// <param name="bAddMargin">if set to <c>true</c> [b add margin].</param>
        /// <returns></returns>
        public virtual PointF GetMinMax(TimeRange range, bool bAddMargin, out bool dataAv)
        {
            // float.MaxValue as X marks that no value has been seen yet; it is tested after the
            // loop.
            PointF tempMinMax = new PointF(float.MaxValue, float.MinValue);
            IChannelData data = GetData();
            if (data != null)
            {
                IChannelDataIterator it = data.Read(ref range);
                // An empty range after Read skips the scan, leaving the sentinel in place.
                if (!range.IsEmpty)
                {
                    tempMinMax = new PointF(float.MaxValue, float.MinValue);
                    while (!it.IsEob())
                    {
                        if (float.IsNaN(it.CurrentValue))
                        {
                            it.NextPoint();
                            continue;
                        }
                        if (it.CurrentValue < tempMinMax.X)
                            tempMinMax.X = it.CurrentValue;
                        if (it.CurrentValue > tempMinMax.Y)
                            tempMinMax.Y = it.CurrentValue;
                        it.NextPoint();
                    }
                }
            }
            if (tempMinMax.X == float.MaxValue)
            {                   
                if (channelInfo != null)
                {
                    IScaledChannel sc = channelInfo.Channel as IScaledChannel;
                    if (sc != null)
                        tempMinMax = new PointF((float)sc.Min, (float)sc.Max);
                }
                // Reached when there is no channel info or the channel is not an IScaledChannel.
                if (tempMinMax.X == float.MaxValue)
                    tempMinMax = new PointF(-10000, 10000);
                dataAv = false;
            }
            else
                dataAv = true;
            if (bAddMargin)
            {
                // add 1% at the top and the bottom
                double d = (tempMinMax.Y - tempMinMax.X) / 100;
                // Skips the margin for spans of 1E+19 or more, including an infinite span when the
                // float subtraction overflows.
                if (d < 1E+17)
                {
                    tempMinMax.X -= (float)d;
                    tempMinMax.Y += (float)d;
                }
            }
            return tempMinMax;
        }

        /// <summary>
        /// Gets or sets the axis.
        /// </summary>
        /// <value>The axis.</value>
        public YAxis yAxis
        {
            get
            {
                return _axis;
            }
            set
            {
                _axis = value;
            }
        }

        /// <summary>
        /// Gets or sets the color index.
        /// </summary>
        /// <value>The color index.</value>
        public int ColorIndex
        {
            get
            {
                return colorIndex;
            }
            set
            {
                colorIndex = value;
            }
        }

        /// <summary>
        /// Gets or sets the width of the pen.
        /// </summary>
        /// <value>The width of the pen.</value>
        public int PenWidth
        {
            get
            {
                return penWidth;
            }
            set
            {
                penWidth = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ChannelRef"/> is filled.
        /// </summary>
        /// <value><c>true</c> if filled; otherwise, <c>false</c>.</value>
        public bool Filled
        {
            get
            {
                return bFilled;
            }
            set
            {
                bFilled = value;
            }
        }

        /// <summary>
        /// Gets the legend string.
        /// </summary>
        /// <value>The legend string.</value>
        public string LegendString
        {
            get
            {
                // Example: name "Speed" with unit "km/h" gives "Speed (km/h)".
                if (Unit != String.Empty)
                    return Name + " (" + Unit + ")";
                else
                    return Name;
            }
        }

        public override string ToString()
        {
            return LegendString;
        }

        public virtual bool GetValueIsSupported
        {
            get
            {
                return true;
            }
        }

        public virtual float GetValue(long timestamp, double scalePos, bool bInterpolate)
        {
            // On a length-based x axis, the value comes from the axis' cached XY data at scalePos;
            // otherwise it is read by timestamp.
            if (yAxis != null && yAxis.graph.xAxis is PlrLengthAxis)
            {
                CachedXYData plrData = ((PlrLengthAxis)(yAxis.graph.xAxis)).GetLengthBasedChannelData(this, timestamp);
                if (plrData != null)
                    return plrData.GetYValue((float)scalePos, bInterpolate);
                else
                    return Single.NaN;
            }
            else
            {
                IChannelData data = GetData();
                if (data != null)
                {
                    // A timestamp less than one Timebase past the end of the available data is
                    // moved back one Timebase. Example: End 1000 and Timebase 10 turn 1005 into
                    // 995, while 1010 stays unchanged because 1000 > 1000 is false.
                    if (data.AvailableTimeRange.End <= timestamp && data.AvailableTimeRange.End > timestamp - data.Timebase)
                        timestamp -= data.Timebase;
                    if (bInterpolate)
                    {
                        // Interpolates only if the data implements IInterpolatedChannelData;
                        // otherwise it falls through to the plain sample lookup.
                        IInterpolatedChannelData rd = data as IInterpolatedChannelData;
                        if (rd != null)
                            return rd.GetInterpolatedValue(timestamp);
                    }
                    return data.GetValue(timestamp);
                }
            }
            return Single.NaN;
        }

        /// <summary>
        /// Gets the text that will be displayed for the channel in the graph legend.
        /// </summary>
        /// <param name="value">The value obtained from GetValue().</param>
        /// <param name="bShowValue"><c>true</c> if a cursor is currently displayed on a graph that
        /// hold the channel; otherwise, <c>false</c>.</param>
        /// <returns></returns>
        public virtual string GetLegendText(float value, bool bShowValue)
        {
            // A NaN value shows as "?", e.g. "Speed (? km/h)"; other values go through
            // TextFormatter.AutoFormat.
            if (bShowValue)
            {
                if (float.IsNaN(value))
                {
                    if (Unit != String.Empty)
                        return Name + " (? " + Unit + ")";
                    else
                        return Name + " (?)";
                }
                else
                {
                    if (Unit != String.Empty)
                        return String.Format("{0} ({1} {2})", Name, TextFormatter.AutoFormat(value), Unit);
                    else
                        return String.Format("{0} ({1})", Name, TextFormatter.AutoFormat(value));
                }
            }
            else
                return LegendString;
        }

        /// <summary>
        /// NaN prints as "-". Without an axis, the float's default ToString is used and no unit is
        /// appended.
        /// </summary>
        public virtual string FormatValue(float value)
        {
            if (Single.IsNaN(value))
                return "-";
            else
            {
                if (yAxis != null)
                {
                    string text = yAxis.ZoomedScale.FormatValue(value, 2);
                    string un = Unit;
                    if (!String.IsNullOrEmpty(un))
                        text += " " + un;
                    return text;
                }
                else
                    return value.ToString();
            }
        }

        /// <summary>
        /// Returns null without channel info and "" when both comments are empty. When both
        /// comments are present, they are joined with CRLF.
        /// </summary>
        public string GetComment()
        {
            if (channelInfo != null && channelInfo.Channel != null)
            {
                IChannel chan = channelInfo.Channel;
                if (chan.Comment1.Length > 0 && chan.Comment2.Length > 0)
                    return chan.Comment1 + "\r\n" + chan.Comment2;
                else if (chan.Comment1.Length > 0)
                    return chan.Comment1;
                else if (chan.Comment2.Length > 0)
                    return chan.Comment2;
                else
                    return "";
            }
            else
                return null;
        }

        /// <summary>
        /// Goes through the factory, which adds a new registration for the same id. Only fill,
        /// colour index and pen width are copied; axis, visibility, dynamic colour, length channel
        /// and resolution start fresh.
        /// </summary>
        public virtual ChannelRef Clone()
        {
            ChannelRef toRet = CreateChannelRef(Id, host);
            toRet.bFilled = bFilled;
            toRet.colorIndex = colorIndex;
            toRet.penWidth = penWidth;
            return toRet;
        }

        #region IDragDropObject

        /// <summary>
        /// Ctrl+drop copies only a channel that already sits on an axis, and the copy is drawn one
        /// pen width thinner. Otherwise this object itself is moved.
        /// </summary>
        public void OnDrop(object dropOver, int position, Point dropPoint)
        {
            if ((Control.ModifierKeys & Keys.Control) == Keys.Control && yAxis != null)
            {
                // copy channel on ctrl+drop, lower line width by 1
                ChannelRef cr = this.Clone();
                cr.penWidth--;
                cr.OnInternalDrop(dropOver, position, dropPoint);
            }
            else
            {
                OnInternalDrop(dropOver, position, dropPoint);
            }
        }

        /// <summary>
        /// Dispatches on the target type. A manager creates a new graph, a graph adds the channel
        /// to an axis of it, an axis takes the channel directly, and another channel means
        /// inserting next to it. Any 2D target is redirected to a new graph in that target's
        /// manager.
        /// </summary>
        protected virtual void OnInternalDrop(object dropOver, int position, Point dropPoint)
        {
            if (dropOver is GraphManager)
            {
                // new graph
                DropOnManager((GraphManager)dropOver, position, dropPoint);
            }
            else if (dropOver is Graph)
            {
                if (dropOver is Graph2D)
                {
                    DropOnManager(((Graph2D)dropOver).manager, position, dropPoint);
                    return;
                }
                Graph graph = (Graph)dropOver;
                YAxis axis0 = graph.yAxises[0];
                // Digital channels always go to the graph's first axis and are not moved if they
                // are already there.
                if (Digital)
                {
                    if (yAxis != axis0)
                    {
                        if (yAxis != null)
                            yAxis.RemoveChannel(this);
                        axis0.AddChannel(this, -1);
                    }
                }
                else
                {
                    // backup keeps the previous axis so its range can be copied after the removal.
                    YAxis backup = yAxis;
                    if (yAxis != null)
                    {
                        // Dropping the only channel of a single-axis graph onto that same graph is
                        // ignored, so the graph is not left empty.
                        if (yAxis.graph == graph && graph.yAxises.Count == 1 && yAxis.channelRefs.Count == 1)
                            return; // do not remove if graph would be left empty afterwards
                        yAxis.RemoveChannel(this);
                    }
                    // An analog channel joins a first axis that holds only digital channels
                    // instead of creating a new axis.
                    if (axis0.NrAnalog == 0 && axis0.NrDigital != 0)
                    {
                        axis0.AddChannel(this, -1);
                    }
                    else
                    {
                        //move the range of the new axis to the old one, so that it is not flooded immediately
                        double min = -10000;
                        double max = 10000;
                        if (backup != null)
                        {
                            min = backup.X;
                            max = backup.Y;
                        }
                        // The new axis takes the old axis' X/Y range, or ±10000 when there was no
                        // previous axis.
                        YAxis newAxis = new YAxis(graph, new ScaleDouble(min, max));
                        newAxis.AddChannel(this, -1);
                    }
                }
            }
            else if (dropOver is YAxis)
            {
                YAxis axis = (YAxis)dropOver;
                if (yAxis == axis)
                    return;
                if (axis.graph is Graph2D)
                {
                    DropOnManager(axis.manager, position, dropPoint);
                    return;
                }
                if (Digital)
                {
                    // Digital channels are redirected to the first axis of the target graph.
                    axis = axis.graph.yAxises[0];
                    if (yAxis == axis)
                        return;
                }
                if (yAxis != null)
                {
                    yAxis.RemoveChannel(this);
                }
                axis.AddChannel(this, -1);
            }
            else if (dropOver is ChannelRef)
            {
                ChannelRef cr = (ChannelRef)dropOver;
                if (this == cr)
                    return;
                if (cr.yAxis.graph is Graph2D)
                {
                    DropOnManager(cr.yAxis.manager, position, dropPoint);
                    return;
                }
                if (Digital)
                {
                    //ist never a Graph2D
                    YAxis axis = cr.yAxis.graph.yAxises[0];
                    if (yAxis != null)
                        yAxis.RemoveChannel(this);
                    // Appends (-1) unless the target channel is on that first axis. The index is
                    // taken after this channel has been removed, so it reflects the shortened
                    // list; for example, the target at index 2 with position 1 gives 3.
                    int newpos = -1;
                    if (cr.yAxis == axis)
                    {
                        //add to axis after
                        newpos = axis.channelRefs.IndexOf(cr);
                        newpos += position;
                    }
                    axis.AddChannel(this, newpos);
                }
                else
                {
                    if (yAxis != null)
                        yAxis.RemoveChannel(this);
                    YAxis axis = cr.yAxis;
                    int idx = axis.channelRefs.IndexOf(cr);
                    // Only a positive position shifts the index; zero or a negative value inserts
                    // at the target's own index, before it.
                    if (position > 0)
                        idx += position;
                    axis.AddChannel(this, idx);
                }
            }
        }

        /// <summary>
        /// The incoming position is ignored and recomputed from dropPoint, after dropPoint is
        /// converted from screen to manager client coordinates.
        /// </summary>
        protected void DropOnManager(GraphManager dropManager, int position, Point dropPoint)
        {
            //calculate new position
            dropPoint = dropManager.PointToClient(dropPoint);
            position = dropManager.GetGraphIndexFromPoint(dropPoint.X, dropPoint.Y);

            YAxis oldAxis = yAxis;
            if (yAxis != null)
                yAxis.RemoveChannel(this);
            if (!IsVector)
            {
                Graph newGraph = dropManager.CreateGraph(GraphType.YT, position);
                // Without a previous axis, the scale comes from the data's min/max plus margin
                // over the manager's x range. Otherwise a clone of the old axis' manual or zoomed
                // scale is used, depending on its ScaleMode.
                Scale newScale = null;
                if (oldAxis == null)
                {
                    PointF minmax = GetMinMax(dropManager.XAxis.Range, true);
                    newScale = new ScaleDouble(minmax.X, minmax.Y);
                }
                else
                {
                    newScale = oldAxis.ScaleMode == ScaleModeEnum.Manual ? oldAxis.ManualScale.Clone() : oldAxis.Zoomed.Clone();
                }
                YAxis newAxis = new YAxis(newGraph, newScale);
                newAxis.AddChannel(this, -1);
            }
            else
            {
                // Vectors get a T2D graph; its colour axis is autoscaled only after the channel
                // has been added.
                Graph2D graph2D = dropManager.CreateGraph(GraphType.T2D, position) as Graph2D;
                graph2D.yAxises[0].AddChannel(this, -1);
                graph2D.ColorAxis.AutoScale();
            }
        }

        #endregion

        #region persistence

        /// <summary>
        /// Written as an attribute; LoadFromXml does not read it.
        /// </summary>
        private static readonly int Version = 2;

        public void SaveToXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("Channel");
            xmlOut.WriteAttributeString("Id", Id);
            xmlOut.WriteAttributeString("Version", Version.ToString());
            XmlHelper.AddElement(xmlOut, "ColorIndex", colorIndex);
            XmlHelper.AddElement(xmlOut, "PenWidth", penWidth);
            XmlHelper.AddElement(xmlOut, "Filled", bFilled);
            Util.SaveChannel(xmlOut, "DynamicColor", dynamicColorId, dynamicColorId != Util.InvalidId);
            Util.SaveChannel(xmlOut, "LengthChannel", lengthChannelId, lengthChannelId != Util.InvalidId);
            XmlHelper.AddElement(xmlOut, "LengthResolution", (double)lengthRes);
            xmlOut.WriteEndElement();
        }

        public static ChannelRef LoadFromXml(XmlNode channelNode, IViewHost viewHost)
        {
            // A missing Id attribute throws. Every default below comes from the freshly created
            // object, so absent elements keep the preference values.
            string id = channelNode.Attributes["Id"].Value;
            ChannelRef cr = ChannelRef.CreateChannelRef(id, viewHost);

            cr.colorIndex = XmlHelper.LoadElementInt(channelNode, "ColorIndex", cr.ColorIndex);
            cr.PenWidth = XmlHelper.LoadElementInt(channelNode, "PenWidth", cr.PenWidth);
            cr.Filled = XmlHelper.LoadElementBool(channelNode, "Filled", cr.Filled);

            // mode is reset to InvalidId before each lookup, so an absent element leaves that
            // channel unset. bFound is not read afterwards.
            string mode = Util.InvalidId;
            bool bFound = false;
            Util.LoadChannel(channelNode, "DynamicColor", ref mode, ref bFound);
            // Assigning through the property registers the colour channel. yAxis is still null at
            // this point, so no axis data is touched.
            cr.DynamicColorId = mode;

            mode = Util.InvalidId;
            Util.LoadChannel(channelNode, "LengthChannel", ref mode, ref bFound);
            cr.LengthChannelId = mode;
            cr.LengthResolution = (float)XmlHelper.LoadElementDouble(channelNode, "LengthResolution", cr.LengthResolution);

            return cr;
        }

        /// <summary>
        /// Appends the main id, then the colour and length ids when they are set, without removing
        /// duplicates. Ids keep any "{static}" prefix.
        /// </summary>
        public virtual void GetAllChannels(List<string> channels)
        {
            channels.Add(id);
            if (dynamicColorId != Util.InvalidId)
                channels.Add(dynamicColorId);
            if (lengthChannelId != Util.InvalidId)
                channels.Add(lengthChannelId);
        }

        #endregion
    }
}
