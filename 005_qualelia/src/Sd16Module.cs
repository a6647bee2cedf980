/*
 * Models an SD16 module whose 64 float analog signals are rescaled whenever its data type changes.
 * CreateLinks builds one primary link and then forces the default scaling for the current type.
 * The property setter rescales from the old type to the new one but keeps any gain or offset the
 * user set by hand. The type is saved to XML as its enum name and passed to the settings
 * serializer as an index.
 */
using qualelia;
using qualelia.Utility;
using System;
using System.Xml;
using qualelia.IoConfiguration;
using System.ComponentModel;

[Serializable()]
public class Sd16Module : ModuleBase
{
	public enum Sd16DataType { NF = 2, N4 = 1, N2 = 0 };

	/// <summary>
	/// this is the type of the SD16DataType property inthe UI
	/// </summary>
	protected Sd16DataType sd16DataType = Sd16DataType.NF;


	public Sd16Module(IoConfig _hw)
		: base(_hw, DeviceType.Sm64_SD16)
	{
	}

	#region modules
	[ValueName("SM64SD16Module.SD16DataType")]
	public Sd16DataType SD16DataType
	{
		get { return sd16DataType; }
		// ApplyScaling has to run before the field is overwritten, because it needs the old type
		// to find signals that still carry the old default gain.
		set { this.ApplyScaling(value, sd16DataType, true); sd16DataType = value; }
	}

	public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
	{
		PropertyDescriptorCollection templatProps = null;
		PropertyDescriptor prop = null;

		templatProps = TypeDescriptor.GetProperties(this, attributes, true);
		PropertyDescriptorCollection rval = base.GetProperties(attributes);

		// The property comes from the type's own descriptors, which bypasses this override. It is
		// added wrapped so that it follows the module's bLocked flag.
		prop = templatProps["SD16DataType"];
		rval.Add(new LockedPropertyDescriptor(prop, bLocked));

		return rval;
	}
	#endregion

	protected override void CreateLinks()
	{
		FobLinkModule link = null;
		ScaledSignal[]	analog = null;
		SignalBase[] digital = null;

		link = new FobLinkModule(this, "", LinkDirection.Primary);
		analog = new ScaledSignal[64];
		digital = new SignalBase[64];
		for (int i = 0; i < 64; ++i)
		{
			analog[i] = new ScaledSignal(link, i);
			analog[i].Type = IoDataType.Float;
			digital[i] = new SignalBase(link, i);
		}

		link.linkMode = FobLinkModeEnum.Real;
		link.modSignals = 32;
		link.Analog = analog;
		link.Digital = digital;

		links = new FobLinkModule[1];
		links[0] = link;

		//set signal types (afterwards set scale factors
		ApplyScaling(sd16DataType, sd16DataType, false);
	}

	protected override XmlElement SaveToXml(XmlDocument doc, bool bStoreIDs, bool bSME)
	{
		XmlElement hwnode = base.SaveToXml(doc, bStoreIDs, false);
		XmlHelper.AddElement(hwnode, "SD16DataType", sd16DataType.ToString());
		if (bSME)
			this.AppendSME(doc, bStoreIDs, hwnode);
		return hwnode;
	}

	protected void ApplyScaling(Sd16DataType direction, Sd16DataType previous, bool isUserInitiated)
	{
		double p, pmin, pPrev;
		// Only pPrev from this switch is used, because p and pmin are computed again below for the
		// new type.
		switch(previous)
		{
			case Sd16DataType.N2:
				pmin = -(p = Math.Pow(2.0, 15.0) - 1);
				pPrev = 200.0 / p;
				break;
			case Sd16DataType.N4:
				pmin = -(p = Math.Pow(2.0, 31.0) - 1);
				pPrev = 200.0 / p;
				break;
			default:
				pPrev = p = 1;
				pmin = -1;
				break;
		}
		double pNew, offsetNew = 0;
		switch(direction)
		{
			// N2 gives p = 32767 and gain 200 / 32767 (about 0.0061). N4 gives p = 2147483647 and
			// gain about 9.3e-8. NF keeps gain 1 and a range of 1 to -1.
			case Sd16DataType.N2:
				pmin = -(p = Math.Pow(2.0, 15.0) - 1);
				pNew = 200.0 / p;
				break;
			case Sd16DataType.N4:
				pmin = -(p = Math.Pow(2.0, 31.0) - 1);
				pNew = 200.0 / p;
				break;
			default:
				pNew = p = 1;
				pmin = -1;
				break;
		}

		//set for all signals if they haven't been changed by the user!
		ScaledSignal[] analog = links[0].Analog;
		for (int i = 0; i < analog.Length; ++i)
		{
			//if new setting or not changed by user
			if (isUserInitiated == false ||
				(analog[i].ScaleGain == pPrev && analog[i].ScaleOffset == offsetNew))
			{
				analog[i].ScaleGain = pNew;
				analog[i].ScaleOffset = offsetNew;
				analog[i].X1 = p;
				analog[i].X2 = pmin;
			}
		}
	}

	#region load/write properties
	internal override void SerializeSettings(bool bInit, SettingsSerializer helper)
	{
		int dataType = (int)sd16DataType;
		// The list order N2;N4;NF matches the enum values 0, 1 and 2. On load, the value goes
		// through the property setter, which applies the rescaling.
		helper.Exchange(bInit, 18, ref dataType, 0,
							   "N2;N4;NF");
		if (bInit)
			SD16DataType = (Sd16DataType)dataType;

		base.SerializeSettings(bInit, helper);
	}
	#endregion
}
