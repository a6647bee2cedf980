/*
 * Models a bit-decoder module that refers to a source signal by SignalId and offers 16 digital
 * signals, or 32 for BitDecoder32, with no analog signals. Its Timebase follows the source signal
 * when the configuration can resolve it. The source id is edited in a property grid through
 * CSignalIdTreeEditor, which hands the edit to a static IValueEditor. The id is persisted as its
 * CompactNr in XML and as a string in settings.
 */
using System;
using System.Xml;
using System.ComponentModel;
using System.Drawing.Design;
using qualelia;
using qualelia.Utility;
using qualelia.IoConfiguration;

[Serializable]
public class BitDecoderModule : ModuleBase 
{
	/// <summary>
	/// Starts as Unassigned. The property setter and the XML load accept any value, while the
	/// settings read falls back to Unassigned when parsing fails.
	/// </summary>
	protected SignalId sourceSignalId;

    public BitDecoderModule(IoConfig parent, DeviceType type)
        : base(parent, type)
	{
		sourceSignalId = SignalId.Unassigned;
	}

	//Data access
	public override int Timebase
	{
		get {
            // Falls back to the base timebase when no source is set or the configuration returns
            // null for the id.
            if (sourceSignalId != SignalId.Unassigned)
            {
                SignalBase s = config.GetSignal(sourceSignalId);
                if (s != null)
                    return s.Timebase;
            }
            return base.Timebase;
		}
	}

	//properties
	[Editor(typeof(CSignalIdTreeEditor), typeof (UITypeEditor)),
	RefreshProperties(RefreshProperties.All),
	ValueName("DecoderModule.Signal"),
	TypeConverter(typeof(SignalIdTypeConverter))]
	public SignalId SourceSignalId
	{
		get { return sourceSignalId; }
		set { sourceSignalId = value; }
	}

    public override ColumnDescriptor[] GetDigitalColumns(LinkDirection direction)
	{
		// The column widths add up to 1.0.
		ColumnDescriptor[] mods = new ColumnDescriptor[]{
			new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.94f),
			new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f)};
		return mods;
	}

	public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
	{
		PropertyDescriptorCollection oldProps =

			TypeDescriptor.GetProperties(this, attributes, true);
		PropertyDescriptorCollection props = base.GetProperties(attributes);

		PropertyDescriptor propExist = oldProps["SourceSignalId"];
		props.Add(new LockedPropertyDescriptor(propExist, bLocked));
		
		return props;
	}

    protected override void CreateLinks()
    {
        SignalLink digLink = new SignalLink(this, "", LinkDirection.Primary);
        digLink.Analog = new ScaledSignal[0];
        // Any other module type, not only BitDecoder16, gets 16 digital signals.
        SignalBase[] dig = new SignalBase[modType == DeviceType.BitDecoder32 ? 32 : 16];
        for (int i = 0; i < dig.Length; ++i)
            dig[i] = new SignalBase(digLink, i);

        digLink.Digital = dig;
        links = new SignalLink[] { digLink };
    }

	protected override XmlElement SaveToXml(XmlDocument xmldoc, bool full, bool extraData)
	{
		XmlElement xmlmod = base.SaveToXml(xmldoc, full, false);

		XmlHelper.AddElement(xmlmod, "SourceSignalId", sourceSignalId.CompactNr);

		if (extraData)
			AppendSME(xmldoc, full, xmlmod);

		return xmlmod;
	}

	protected override void LoadFromXml(XmlNode xmlmod, int bufVersion, bool lazy, bool extraData)
	{
		// The id is loaded after the base load, and a missing element keeps the current CompactNr.
		base.LoadFromXml(xmlmod, bufVersion, lazy, extraData);

		sourceSignalId.CompactNr = XmlHelper.LoadElementUInt64(xmlmod, "SourceSignalId", sourceSignalId.CompactNr);
	}
	
	internal override void SerializeSettings(bool read, SettingsSerializer xfer)
	{
		base.SerializeSettings(read, xfer);
        string sigStr = sourceSignalId.ToString();
        if (read)
        {
            xfer.Exchange(read, 77, ref sigStr, sigStr, 100);
            bool valid = true;
            // The parsed id is stored first and then replaced with Unassigned when valid comes
            // back false.
            SignalId sigId = SignalId.Parse(sigStr, out valid, true);
            sourceSignalId = sigId;
            if (!valid)
                sourceSignalId = SignalId.Unassigned;
        }
        else
        {
            xfer.Exchange(read, 77, ref sigStr, sigStr, 100);
        }
	}
}

namespace qualelia.IoConfiguration
{
    /// <summary>
    /// Shows as a drop-down with no value painting, and does nothing unless Editor has been set.
    /// </summary>
    public class CSignalIdTreeEditor : UITypeEditor
    {
        /// <summary>
        /// Shared by every instance; while it is null, EditValue returns the value unchanged.
        /// </summary>
        public static global::IValueEditor Editor = null;
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
        {
            if (Editor != null)
              return Editor.EditValue(context, provider, value);
            else
              return value;
        }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context) { return false; }
    }
}

/// <summary>
/// TypeConverter for SignalIds
/// </summary>
public class SignalIdTypeConverter : TypeConverter
{
}
