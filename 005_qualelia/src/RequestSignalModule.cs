/*
 * Builds a module whose links are channels, each holding request signal bindings and 32 input
 * bindings. Channels start empty, and AddChannel appends them one at a time, either when called
 * directly or when LoadFromXml rebuilds them from saved LinkInfo entries. Each added channel also
 * renames the module to that channel's full name. Both grid layouts are read-only, and they gain a
 * Channel column depending on how many channels exist.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;


/// <summary>
/// CSD module with signals from all channels
/// </summary>
[Serializable]
public partial class RequestSignalModule : ModuleBase
{
    public RequestSignalModule(IoConfig config, DeviceType parent)
        : base(config, parent)
    {

    }

    /// <summary>
    /// Always reports true, whatever else the module's state is.
    /// </summary>
    public override bool IsDeletable
    {
        get { return true; }
    }

    #region GridViewMembers
    public override ColumnDescriptor[] GetAnalogColumns(LinkDirection direction)
    {
        ColumnDescriptor[] columns = null;
        ColumnDescriptor[] channelColumns = null;
        // A Channel column is added only when there are two or more channels, so with zero or one
        // channel the grid shows four columns whose widths sum to 1.00.
        if (links.Length > 1)
        {
            channelColumns = new ColumnDescriptor[5];
            channelColumns[0] = new ColumnDescriptor("RequestSignalId", "ID", EditorKind.ReadOnlyTextEdit, 0.10f);
            channelColumns[1] = new ColumnDescriptor("RequestSignalName", "Name", EditorKind.ReadOnlyTextEdit, 0.35f);
            channelColumns[2] = new ColumnDescriptor("Symbol", "Symbol", EditorKind.ReadOnlyTextEdit, 0.40f);
            channelColumns[3] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.15f);
            // The Channel column is given a width of 0f, unlike the other columns, and passes two
            // extra arguments.
            channelColumns[4] = new ColumnDescriptor("ChannelName", "Channel", EditorKind.ReadOnlyTextEdit, 0f, 0, true);
            columns = channelColumns;
        }
        else
        {
            columns = new ColumnDescriptor[4];
            columns[0] = new ColumnDescriptor("RequestSignalId", "ID", EditorKind.ReadOnlyTextEdit, 0.10f);
            columns[1] = new ColumnDescriptor("RequestSignalName", "Name", EditorKind.ReadOnlyTextEdit, 0.35f);
            columns[2] = new ColumnDescriptor("Symbol", "Symbol", EditorKind.ReadOnlyTextEdit, 0.40f);
            columns[3] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.15f);
        }

        return columns;
    }

    public override ColumnDescriptor[] GetDigitalColumns(LinkDirection direction)
    {
        ColumnDescriptor[] columns = null;
        ColumnDescriptor[] channelColumns = null;
        // The test here is the reverse of the one in GetDisplayColumns, so exactly one channel
        // gives four columns, while zero channels gives five, including Channel.
        if (links.Length == 1)
        {
            columns = new ColumnDescriptor[4];
            columns[0] = new ColumnDescriptor("RequestSignalId", "ID", EditorKind.ReadOnlyTextEdit, 0.10f);
            columns[1] = new ColumnDescriptor("RequestSignalName", "Name", EditorKind.ReadOnlyTextEdit, 0.35f);
            columns[2] = new ColumnDescriptor("Symbol", "Symbol", EditorKind.ReadOnlyTextEdit, 0.40f);
            columns[3] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.15f);
        }
        else
        {
            channelColumns = new ColumnDescriptor[5];
            channelColumns[0] = new ColumnDescriptor("RequestSignalId", "ID", EditorKind.ReadOnlyTextEdit, 0.10f);
            channelColumns[1] = new ColumnDescriptor("RequestSignalName", "Name", EditorKind.ReadOnlyTextEdit, 0.35f);
            channelColumns[2] = new ColumnDescriptor("Symbol", "Symbol", EditorKind.ReadOnlyTextEdit, 0.40f);
            channelColumns[3] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.15f);
            channelColumns[4] = new ColumnDescriptor("ChannelName", "Channel", EditorKind.ReadOnlyTextEdit, 0f, 0, true);
            columns = channelColumns;
        }

        return columns;
    }

    /// <summary>
    /// Every selection is accepted, whatever the context or the makeSelectedChild flag.
    /// </summary>
    public override bool Validate(ValidationContext context, bool makeSelectedChild)
    {
        return true;
    }

    #endregion

    #region IO-signal handling
    public NumberedChannel AddChannel(qualelia.IoConfiguration.CSDChannel channel, int row)
    {
        NumberedChannel tmpChannel = null;

        int i = 0;
        SignalLink[] newLinkInfos;

        // The module name is overwritten on every call, so after several channels are added it
        // holds the full name of the last one.
        Name = channel.FullName;
        tmpChannel = new NumberedChannel(this, channel.ShortName, row);

        // The request-binding count comes from the channel's MaxSignals, so a value of 0 gives an
        // empty array and a negative value throws when the array is created.
        tmpChannel.Analog = new RequestSignalBinding[channel.MaxSignals];
        for (i = 0; i < tmpChannel.Analog.Length; ++i)
        {
            tmpChannel.Analog[i] = new RequestSignalBinding(tmpChannel, i);
        }
        // The digital side is always 32 bindings, whatever MaxSignals is.
        tmpChannel.Digital = new RequestInputBinding[32];
        for (i = 0; i < tmpChannel.Digital.Length; ++i)
        {
            tmpChannel.Digital[i] = new RequestInputBinding(tmpChannel, i);
        }

        // This relies on CreateLinks having set links to an empty array rather than null.
        if (links.Length == 0)
        {
            links = new NumberedChannel[1];
            links[0] = tmpChannel;
        }
        else
        {
            // Channels are appended by copying into an array one element longer. For example, with
            // 2 existing channels a 3-element array is built, the old ones are copied to indexes 0
            // and 1, and the new channel goes to index 2.
            newLinkInfos = new NumberedChannel[links.Length + 1];
            System.Array.Copy(links, newLinkInfos, links.Length);
            newLinkInfos[newLinkInfos.Length - 1] = tmpChannel;
            links = newLinkInfos;
        }

        return tmpChannel;
    }

    protected override void CreateLinks()
    {
        links = new NumberedChannel[0];
    }
    #endregion

    #region (De)Serialization
    protected override void LoadFromXml(XmlNode node, int cpuNr, bool hasChildren, bool selectDeselect)
    {
        XmlNode n;
        IEnumerator n2 = null;
        XmlElement key = null;

        // The base load is passed false for hasChildren, so the channels are rebuilt only by the
        // loop below.
        base.LoadFromXml(node, cpuNr, false, selectDeselect);

        //load extra markup
        key = node["LinkInfos"];
        // When there is no LinkInfos element, no channels are added and links stays as it was.
        if (key != null)
        {
            // GetElementsByTagName matches LinkInfo elements at any depth below LinkInfos, and
            // they are added in document order.
            n2 = key.GetElementsByTagName("LinkInfo").GetEnumerator();
            while (n2.MoveNext())
            {
                n = (XmlNode)n2.Current;

               
                string name = qualelia.Utility.XmlHelper.LoadElementString(n, "ShortName");
                int row = qualelia.Utility.XmlHelper.LoadElementInt(n, "ChannelNr");
                int maxSignals = qualelia.Utility.XmlHelper.LoadElementInt(n, "MaxSignals");

                // The channel is built from the module's current Name, and AddChannel then sets
                // Name to this channel's full name, so each later entry sees the name left by the
                // one before it.
                qualelia.IoConfiguration.CSDChannel tdcchannel = new qualelia.IoConfiguration.CSDChannel(Name, name);
                tdcchannel.MaxSignals = maxSignals;
                AddChannel(tdcchannel, row);
            }
        }

        // This runs only after all channels are rebuilt, so the child selection sees the complete
        // links array.
        if (selectDeselect)
            ReadSME(node, cpuNr, selectDeselect);
    }

    #endregion
}
