/*
 * Defines three configuration types. ReflectiveMemoryModule is an interface node that keeps five
 * memory lengths, written to and read from XML, and exposes one PnModuleLink. PnModuleLink offers
 * the PROFINET controller device types that can be attached to it. PnControllerModule owns a
 * single signal link with analog and digital signal arrays; it resizes those arrays, renumbers
 * addresses after an edit and describes the editor grid columns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Xml;
using qualelia;
using qualelia.Utility;

[Serializable]
public partial class ReflectiveMemoryModule : InterfaceNode, IValueSource
{
	/// <summary>
	/// Five lengths, persisted as elements MemoryLength0 to MemoryLength4.
	/// </summary>
	protected int[] memLength;

   public ReflectiveMemoryModule(ModuleHost host, IoConfig ioConfig) : base(host, ioConfig)
   {
	   memLength = new int[5];
      GetValue(false);
      // Replaces the links with a single PnModuleLink at index 0.
      links = new ArrayList(1);
      links.Add(new PnModuleLink(0, this));
   }

   public int[] MemoryLength
	{
		get
		{
			return memLength;
		}
	}

	/// <summary>
	/// In full mode, the five length elements are inserted before the Links child. If there is no
	/// Links child, the null reference node makes InsertBefore append them at the end.
	/// </summary>
	public override XmlElement ToXml(XmlDocument doc, [MarshalAs(UnmanagedType.U1)] bool full)
	{
		XmlElement element = base.ToXml(doc, full);
		XmlNode linksNode = element.SelectSingleNode("child::Links");
      if (full)
      {
         for (int i = 0; i < 5; ++i)
         {
            XmlElement lengthElement = doc.CreateElement("MemoryLength" + i.ToString());
            lengthElement.InnerText = memLength[i].ToString();
            element.InsertBefore(lengthElement, linksNode);
         }
      }

      return element;
	}

	/// <summary>
	/// Lengths are only read back in full mode, matching what ToXml writes.
	/// </summary>
	public override void LoadFromXml(XmlNode node, int version, [MarshalAs(UnmanagedType.U1)] bool full)
	{
		base.LoadFromXml(node, version, full);
		if (full)
		{
			for (int i = 0; i < 5; ++i)
			{
				memLength[i] = XmlHelper.LoadElementInt(node, "MemoryLength" + i.ToString(), 0x1000);
			}
		}
	}
}

[Serializable]
public class PnModuleLink : LinkBase
{
	public PnModuleLink(int index, InterfaceNode owner) : base(index, owner, LinkDirection.Primary)
	{
		moduleLinks = new List<SignalLink>(3);
	}

	public override DeviceType[] GetModuleTypes(int slot)
	{
		return GetModuleTypes();
	}

	/// <summary>
	/// Returns null once the link already holds MaxModulesPerLink modules, so nothing more can be
	/// added. Otherwise it offers the IRT, Simotion and RT controller types. The slot overload
	/// ignores its argument.
	/// </summary>
	public override DeviceType[] GetModuleTypes()
	{
      if (moduleLinks.Count >= LinkBase.MaxModulesPerLink)
         return null;

      List<DeviceType> types = new List<DeviceType>(1);
      types.Add(DeviceType.PNIrtCtrl);
      types.Add(DeviceType.PNSimotion);
      types.Add(DeviceType.PNRtCtrl);
      return LinkBase.ToDeviceTypeArray(types);
   }

   /// <summary>
   /// Always false, so this link cannot be deleted.
   /// </summary>
   public override bool IsDeletable
   {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
         return false;
      }
   }
}

[Serializable]
public class PnControllerModule : ModuleBase, IControllerModule, ISignalModule, IConfigurable
{
   public PnControllerModule(IoConfig ioConfig, DeviceType moduleType) : base(ioConfig, moduleType)
   {
      swapMode = ByteSwapMode.SwapOnDatatype;
   }

   /// <summary>
   /// The setter clamps the count to 0 to 1000. Shrinking keeps the first signals and asks every
   /// group to drop the removed tail. Growing appends signals after the last one, reusing its data
   /// type and stepping by that type's Incr entry. For example, a last signal at 20 with a step of
   /// 4 gives 24, 28 and so on. An empty link starts at address 0 as REAL.
   /// </summary>
   [ValueName("ReflMemModule.NrAnalogSignals")]
   public virtual int NrAnalogSignals
   {
      get
      {
         return links[0].Analog.Length;
      }
      set
      {
         value = Math.Max(0, Math.Min(value, 1000));
         if (value == links[0].Analog.Length)
            return;

         // Array.Copy carries over the existing signal objects themselves, not copies of them.
         AnalogSignal4[] signals = new AnalogSignal4[value];
         Array.Copy(links[0].Analog, signals, Math.Min(value, links[0].Analog.Length));
         int removed = links[0].Analog.Length - value;
         if (removed > 0)
         {
            for (int i = 0; i < config.Groups.Count; ++i)
               ((SignalGroup) config.Groups[i]).RemoveSignals(links[0].Analog, value, removed);
         }
         else
         {
            int address = 0;
            IoDataType type = IoDataType.REAL;
            if (links[0].Analog.Length > 0)
            {
               AnalogSignal4 last = (AnalogSignal4)links[0].Analog[links[0].Analog.Length - 1];
               address = last.Address + SignalBase.Incr[(int) last.Type];
               type = last.Type;
            }

            int oldCount = links[0].Analog.Length;
            int increment = SignalBase.Incr[(int) type];
            for (int i = oldCount; i < signals.Length; ++i)
               signals[i] = new AnalogSignal4(links[0], i, address + (i - oldCount) * increment, type);
         }

         links[0].Analog = signals;
      }
   }

   /// <summary>
   /// Same clamping and group removal as the analog count. New bits continue right after the last
   /// bit, and bit 7 rolls over to bit 0 of the next byte. An empty link starts at address 0, bit
   /// 0.
   /// </summary>
   [ValueName("ReflMemModule.NrDigitalSignals")]
   public virtual int NrDigitalSignals
   {
      get
      {
         return links[0].Digital.Length;
      }
      set
      {
         value = Math.Max(0, Math.Min(value, 1000));
         if (value == links[0].Digital.Length)
            return;

         ClampedBit[] signals = new ClampedBit[value];
         Array.Copy(links[0].Digital, signals, Math.Min(value, links[0].Digital.Length));
         int removed = links[0].Digital.Length - value;
         if (removed > 0)
         {
            for (int i = 0; i < config.Groups.Count; ++i)
               ((SignalGroup) config.Groups[i]).RemoveSignals(links[0].Digital, value, removed);
         }
         else
         {
            int address = 0;
            int bitNr = 0;
            if (links[0].Digital.Length > 0)
            {
               DigitalSignal2 last = (DigitalSignal2)links[0].Digital[links[0].Digital.Length - 1];
               address = last.Address;
               bitNr = last.BitNr;
               if (bitNr == 7)
               {
                  ++address;
                  bitNr = 0;
               }
               else
                  ++bitNr;
            }

            int oldCount = links[0].Digital.Length;
            for (int i = oldCount; i < signals.Length; ++i)
            {
               int offset = i - oldCount;
               // Trace: a last bit at address 145, bit 6 starts with bitNr 7. Offset 0 gives 145
               // bit 7, and offset 1 gives 146 bit 0.
               signals[i] = new ClampedBit(links[0], i, address + (bitNr + offset) / 8, (bitNr + offset) % 8);
            }
         }

         links[0].Digital = signals;
      }
   }

   /// <summary>
   /// True only for the PNIrtCtrl module type. GetProperties adds it to the property list wrapped
   /// in a LockedPropertyDescriptor.
   /// </summary>
   [ValueName("ProfinetModule.IsIRT")]
   public virtual bool IsIRT
   {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
         return modType == DeviceType.PNIrtCtrl;
      }
   }

   /// <summary>
   /// Width fractions add up to 1.0 across the grid, and the same holds for the digital columns.
   /// </summary>
   public override ColumnDescriptor[] GetAnalogColumns(LinkDirection direction)
   {
      ColumnDescriptor[] columns = new ColumnDescriptor[8];
      columns[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.38f);
      columns[1] = new ColumnDescriptor("Unit", "Unit", EditorKind.TextEdit, 0.08f);
      columns[2] = new ColumnDescriptor("ScaleGain", "Gain", EditorKind.GainOffsetEdit, 0.08f);
      columns[3] = new ColumnDescriptor("ScaleOffset", "Offset", EditorKind.GainOffsetEdit, 0.08f);
      columns[4] = new ColumnDescriptor("Address", "Address", EditorKind.SpinEdit_0_65535_1, 0.12f);
      columns[5] = new ColumnDescriptor("RawDataTypeString", "DataType", EditorKind.ComboRawDataTypeEdit, 0.1f);
      columns[6] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
      columns[7] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.1f);
      return columns;
   }

   public override ColumnDescriptor[] GetDigitalColumns(LinkDirection direction)
   {
      ColumnDescriptor[] columns = new ColumnDescriptor[5];
      columns[0] = new ColumnDescriptor("Name", "Name", EditorKind.NameCommentEdit, 0.66f);
      columns[1] = new ColumnDescriptor("Address", "Address", EditorKind.SpinEdit_0_65535_1, 0.12f);
      columns[2] = new ColumnDescriptor("BitNr", "BitNr", EditorKind.SpinEdit_0_7_1, 0.08f);
      columns[3] = new ColumnDescriptor("Active", "Active", EditorKind.CheckEdit, 0.06f);
      columns[4] = new ColumnDescriptor("CurrentValue", "CurrentValue", EditorKind.ReadOnlyTextEdit, 0.08f);
      return columns;
   }

   /// <summary>
   /// Compares case-insensitively against both address-related column names.
   /// </summary>
   [return: MarshalAs(UnmanagedType.U1)]
   public virtual bool IsAddressColumn(string column)
   {
      return string.Compare(column, "Address", true) == 0 || string.Compare(column, "BitNr", true) == 0;
   }

   /// <summary>
   /// Renumbers every signal after the given one so that they follow it without gaps. Digital bits
   /// count up and roll into the next byte after bit 7. For example, 10/6 is followed by 10/7, then
   /// 11/0. Each analog address is the previous signal's address plus the Incr step of that
   /// previous signal's type. Signals not found in the arrays are ignored.
   /// </summary>
   public virtual void ShiftFollowingSignals(string column, SignalBase signal)
   {
      if (signal == null)
         return;

      if (signal.Digital)
      {
         DigitalSignal2[] digital = (DigitalSignal2[])links[0].Digital;
         int index = Array.IndexOf(digital, signal);
         if (index < 0)
            return;

         DigitalSignal2 first = digital[index];
         int bitNr = first.BitNr;
         int address = first.Address;
         for (int i = index + 1; i < digital.Length; ++i)
         {
            if (++bitNr >= 8)
            {
               bitNr = 0;
               ++address;
            }

            digital[i].BitNr = bitNr;
            digital[i].Address = address;
         }
      }
      else
      {
         AnalogSignal4[] analog = (AnalogSignal4[])links[0].Analog;
         int index = Array.IndexOf(analog, signal);
         if (index < 0)
            return;

         AnalogSignal4 previous = analog[index];
         int address = previous.Address;
         for (int i = index + 1; i < analog.Length; ++i)
         {
            address += SignalBase.Incr[(int) previous.Type];
            analog[i].Address = address;
            previous = analog[i];
         }
      }
   }

   public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
   {
      PropertyDescriptorCollection ownProperties = TypeDescriptor.GetProperties(this, attributes, true);
      PropertyDescriptorCollection properties = base.GetProperties(attributes);
      PropertyDescriptor isIrt = ownProperties["IsIRT"];
      properties.Add(new LockedPropertyDescriptor(isIrt, true));
      return properties;
   }

	/// <summary>
	/// Default layout: 32 REAL analog signals at 16, 20, … 140, and 32 digital bits from byte 144
	/// bit 0 through byte 147 bit 7.
	/// </summary>
	protected override void CreateLinks()
	{
		links = new SignalLink[1];
		links[0] = new SignalLink(this, string.Empty, LinkDirection.Primary);
		links[0].Analog = new AnalogSignal4[32];
		links[0].Digital = new ClampedBit[32];
      for (int i = 0; i < 32; ++i)
      {
         links[0].Analog[i] = new AnalogSignal4(links[0], i, i * 4 + 16, IoDataType.REAL);
         links[0].Digital[i] = new ClampedBit(links[0], i, i / 8 + 144, i % 8);
      }
	}
}
