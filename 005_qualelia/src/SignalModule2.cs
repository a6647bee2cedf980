using System;
using System.ComponentModel;

/// <summary>
/// SignalModule2
/// Module with one link of 32 analog and 32 digital symbol signals
/// </summary>
[Serializable]
public partial class SignalModule2 : ModuleBase, ISignalModule
{
	/// <summary>
	/// constructor
	/// </summary>
	/// <param name="config">the parent io configuration</param>
	/// <param name="type">the module type</param>
	public SignalModule2(IoConfig config, DeviceType type)
		: base(config, type)
	{
		if (type == DeviceType.XPAdvLite)
		{
			swapMode = ByteSwapMode.SwapOnDatatype;
		}
	} // constructor

	#region properties

	/// <summary>
	/// NrAnalogSignals
	/// </summary>
	[ValueName("ReflMemModule.NrAnalogSignals")]
	public virtual int NrAnalogSignals
	{
		get
		{
			return (links[0].Analog.Length);
		}
		set
		{
			this.ResizeAnalogSignals(0, value);
		}
	} // NrAnalogSignals

	/// <summary>
	/// NrDigitalSignals
	/// </summary>
	[ValueName("ReflMemModule.NrDigitalSignals")]
	public virtual int NrDigitalSignals
	{
		get
		{
			return (links[0].Digital.Length);
		}
		set
		{
			this.ResizeDigitalSignals(0, value);
		}
	} // NrDigitalSignals

	#endregion properties

	#region methods

	/// <summary>
	/// GetProperties
	/// Returns the properties of this module
	/// </summary>
	public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
	{
		PropertyDescriptorCollection pdChilds = null;
		PropertyDescriptorCollection pdFinal = null;
		PropertyDescriptor pdSwapMode = null;

		/// Get all base properties
		pdChilds = TypeDescriptor.GetProperties(this, attributes, true);

		/// Get submodule base properties
		pdFinal = base.GetProperties(attributes);

		/// Create filtered list
		pdSwapMode = pdChilds["SwapMode"];
		pdFinal.Add(new LockedPropertyDescriptor(pdSwapMode, bLocked));
		pdFinal.Add(this.GetSignalCountDescriptor(pdChilds));

		return (pdFinal);
	} // GetProperties

	/// <summary>
	/// GetColumns
	/// The columns of the signal table
	/// </summary>
	public override ColumnDescriptor[] GetAnalogColumns(LinkDirection direction)
	{
		ColumnDescriptor[] arrResult = null;

		arrResult = new ColumnDescriptor[7];
		arrResult[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.29f);
		arrResult[1] = new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.06f);
		arrResult[2] = new ColumnDescriptor("ScaleGain", "Gain", EditorKind.GainOffsetEdit, 0.10f);
		arrResult[3] = new ColumnDescriptor("ScaleOffset", "Offset", EditorKind.GainOffsetEdit, 0.10f);
		arrResult[4] = new ColumnDescriptor("Symbol", "Symbol", EditorKind.XPAdvSymbolEdit, 0.29f);
		arrResult[5] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
		arrResult[6] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.10f);

		return (arrResult);
	} // GetColumns

	/// <summary>
	/// GetCompactColumns
	/// The columns of the compact signal list
	/// </summary>
	public override ColumnDescriptor[] GetDigitalColumns(LinkDirection direction)
	{
		ColumnDescriptor[] arrResult = null;

		arrResult = new ColumnDescriptor[4];
		arrResult[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.43f);
		arrResult[1] = new ColumnDescriptor("Symbol", "Symbol", EditorKind.XPAdvSymbolEdit, 0.43f);
		arrResult[2] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
		arrResult[3] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.08f);

		return (arrResult);
	} // GetCompactColumns

	/// <summary>
	/// CreateSignals
	/// Creates the link with its analog and digital signals
	/// </summary>
	protected override void CreateLinks()
	{
		links = new SignalLink[1];
		links[0] = new SignalLink(this, string.Empty, LinkDirection.Primary);
		links[0].Analog = new XPAdvAnalogSignal[32];
		links[0].Digital = new XPAdvDigitalSignal[32];

		for (int i = 0; i < 32; i++)
		{
			links[0].Analog[i] = new XPAdvAnalogSignal(links[0], i);
			links[0].Digital[i] = new XPAdvDigitalSignal(links[0], i);
		}
	} // CreateSignals

	#endregion methods
} // class SignalModule2
