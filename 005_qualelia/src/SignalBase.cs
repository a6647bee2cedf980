/*
 * Holds the common state of an I/O signal: name, unit, comments, data type, digital flag, bit
 * mask, byte offset, active and error state, and the latest raw value. Subclasses extend
 * CreateXmlElement, LoadXml and SerializeSettings by calling the base first, so the fields handled
 * here come before theirs. SetValueFromBytes turns a measurement buffer into 1 or 0 using mask.
 * The static Incr table is filled once, by the static constructor, before any use.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Runtime.InteropServices;

using qualelia;
using qualelia.Utility;

[Serializable]
public partial class SignalBase
{
	public SignalBase(SignalLink ml, int m, [MarshalAs(UnmanagedType.U1)] bool b)
		
	{
		Init(ml, m, b);

	}
	public SignalBase(SignalLink ml, int m)
//NONVIRTUAL
	{
		Init(ml, m, true);
	}
	
	public string Name
	//NONVIRTUAL
	{
		get
		{
			string s;

			s = name;
			return s;
		}
		set
		{
			name = value;
		}
	}
	public string Unit
	//NONVIRTUAL
	{
		get
		{
			string s;

			s = unit;
			return s;
		}
		set
		{
			unit = value;
		}
	}
	public IoDataType Type
//NONVIRTUAL
	{
		get
		{
			IoDataType c;

			c = type;
			return c;
		}
		set
		{
			// A digital signal is forced to Bool whatever value is given. A non-digital signal
			// refuses Bool: if it is currently Bool it becomes Real, otherwise it keeps its type.
			if ( (bDigital) && ((value != IoDataType.Bool) ))
			{
				type = IoDataType.Bool;
			}
			else 
			{
				if ( !bDigital && (value == IoDataType.Bool) )
				{
					if (type == IoDataType.Bool)
						type = IoDataType.Real;
				}
				else 
				{
					type = value;
				}
			}
		}
	}
	public SignalId Id
//NONVIRTUAL
	{
		get
		{
			SignalId id;

			id = signalId;
			return id;
		}
	}
	
	public bool Digital
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			bool b;

			b = bDigital;
			return b;
		}
	}
	public virtual string IdString
	{
		get
		{
			string s;

			s = signalId.ToString();
			return s;
		}
	}

	public virtual SignalId DataId
	{
		get
		{
			SignalId c;

			c = signalId;
			return c;
		}
	}

	public virtual int Timebase
	{
		get
		{
			return 0;
		}
	}

	public string Link
//NONVIRTUAL
	{
		get
		{
			string s;

			s = ModuleLink.ToString();
			return s;
		}
	}

	public LinkDirection Direction
//NONVIRTUAL
	{
		get
		{
			LinkDirection c;

			c = direction;
			return c;
		}
	}
	
	public virtual bool Active
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			bool b;

			b = active;
			return b;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			active = value;
		}
	}
	
	public bool Valid
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			bool b = false;

			// Null and empty both count as no error; the ErrorString setter already turns null
			// into empty.
			if ( (ErrorString == null) || (ErrorString == "") )
			{
				b = true;
			}
			return b;
		}
	}
	
	public bool TempDisabled 
	{	
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{			
			bool b;

			b = tempDisabled;
			return b;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			tempDisabled = value;
		}
	}
	
	public string ErrorString 
	{
		get 
		{
			string s;

			s = errorString;
			return s; 
		}
		set 
		{ 
			if (value != null)
				errorString = value;
			else
				errorString = string.Empty;
		}
	}
	public int FindLowestBitIndex()
	{
		int i = 0;
		// Returns the index of the lowest set bit of mask; for example, 0x18 gives 3. With mask 0,
		// i runs up to 32. C# masks the shift count, so 1 << 32 is 1, the bit test still fails,
		// and 32 is returned.
		while ((mask & (1 << i)) == 0 && i < 32)
			i++;		
		return i;
	}

	public virtual int ImageIndex
	{
		get
		{
			return (bDigital ? 1 : 0 );
		}
	}

	public override string ToString()
	{
		string s = name;

		return s;	
	}

	
	public virtual XmlElement CreateXmlElement(XmlDocument doc, [MarshalAs(UnmanagedType.U1)] bool isForTemplate)
//virtual
	{
		
		XmlElement e = null;
		e = doc.CreateElement("Signal");

		string s = name;
		XmlHelper.AddElement(e, "Name", s);
		XmlHelper.AddElement(e, "DataType", (int)type);
		XmlHelper.AddElement(e, "Offset", offset);
		XmlHelper.AddElement(e, "Comment1", Comment1);
		XmlHelper.AddElement(e, "Comment2", Comment2);
		// Digital signals store Mask and analog signals store Unit, never both; LoadXml reads back
		// the same choice.
		if (bDigital)	XmlHelper.AddElement(e, "Mask", mask);
		else			XmlHelper.AddElement(e, "Unit", unit);
		XmlHelper.AddElement(e, "Active", Active);
		// ErrorString is written only for templates, and only when it is non-empty.
		if (isForTemplate && errorString != "")
			XmlHelper.AddElement(e, "ErrorString", errorString);
		
		return e;
	}
	
	public virtual void LoadXml(XmlNode node, int version, [MarshalAs(UnmanagedType.U1)] bool bStore)
//virtual
	{

		this.name = XmlHelper.LoadElementString(node, "Name");
		// This goes through the Type setter so the digital/Bool rule applies; a missing DataType
		// keeps the current type.
		Type = (IoDataType) XmlHelper.LoadElementInt(node, "DataType", (int) type);
		offset = XmlHelper.LoadElementInt(node, "Offset");
		Comment1 = XmlHelper.LoadElementString(node, "Comment1");
		Comment2 = XmlHelper.LoadElementString(node, "Comment2");
		if (bDigital)	mask = XmlHelper.LoadElementInt(node, "Mask");
		else			unit = XmlHelper.LoadElementString(node, "Unit");
		// When the element is absent, Active defaults to true and ErrorString keeps its current
		// text.
		active = XmlHelper.LoadElementBool(node, "Active", true);
		errorString = XmlHelper.LoadElementString(node, "ErrorString", errorString);
	}


	public float CurrentValue
	{
		get
		{
			float f;

			f = rawValue;
			return f;
		}
		set
		{
			rawValue = value;
		}
	}


	public virtual void SetValueFromBytes(byte[] measurement, int index)
//virtual
	{
		// Four bytes are needed from index; on a short buffer rawValue is left unchanged. The
		// 32-bit word is read in machine byte order, and any set bit under mask yields 1.
		if (measurement.Length < (index + 4) )
		{
			return;
		}
		float f;

		int i = BitConverter.ToInt32(measurement, index);
		if (((i & mask) != 0) )
		{
			f = 1;
		} 
		else 
		{
			f = 0;
		}
		rawValue = f;
	}


	internal virtual void SerializeSettings([MarshalAs(UnmanagedType.U1)] bool toGui, SignalSerializer p)
//virtual
	{
		const int minBufferSize = 1000;
		// Each field is passed by ref, so one call serves both directions, chosen by toGui.
		p.Exchange(toGui,   SignalType.Name, ref this.name,  this.name,  minBufferSize);
		p.Exchange(toGui,   SignalType.Active, ref active, active);
		p.Exchange(toGui,   SignalType.Unit, ref unit, unit, 10);
		p.Exchange(toGui,   SignalType.Comment1, ref Comment1, Comment1, 5000);
		p.Exchange(toGui,   SignalType.Comment2, ref Comment2, Comment2, 5000 );
	}
#region private
	protected string					name;
	public SignalLink					ModuleLink;
	protected string					unit;
	protected IoDataType					type;
	public string						Comment1;
	public string						Comment2;
	protected bool						bDigital;
	protected bool						active;
	public int							offset;
	public int							mask;
	/// <summary>
	/// Binary serialization does not keep this field, so a deserialized signal starts at 0 until a
	/// new value is set.
	/// </summary>
	[field: NonSerialized]		protected float						rawValue;
	protected bool						tempDisabled;
	protected string					errorString;
	internal SignalId				signalId;
	internal LinkDirection					direction;

	
	public static int[] Incr;
	
	static SignalBase()
	{
		int i = 84;
		// The table has 84 entries: indices 0 to 24 are set one by one below, and the 59 values
		// copied at index 25 fill indices 25 to 83.
		Incr = new int[i];
		// sizes of the per-protocol IoDataType names (values 25..83, Framework/DataType.cs)
		new int[] { 1, 1, 4, 4, 2, 2, 4, 4, 1, 2, 4, 1, 12, 4, 2, 2, 2, 4, 4, 1, 1, 4, 8, 4, 4, 1, 2, 4, 4, 8, 4, 2, 4, 4, 8, 4, 2, 2, 4, 4, 4, 4, 4, 4, 4, 4, 2, 2, 4, 4, 8, 8, 1, 3, 2, 4, 8, 1, 4 }.CopyTo(Incr, 25);
		Incr[0] = 4;
		Incr[1] = 2;
		Incr[2] = 4;
		Incr[3] = 4;
		Incr[4] = 1;
		Incr[5] = 2;
		Incr[6] = 4;
		Incr[7] = 4;
		Incr[8] = 2;
		Incr[9] = 2;
		Incr[10] = 4;
		Incr[11] = 4;
		Incr[12] = 4;
		Incr[13] = 4;
		Incr[14] = 8;
		Incr[15] = 8;
		Incr[16] = 2;
		Incr[17] = 4;
		Incr[18] = 8;
		Incr[19] = 8;
		Incr[20] = 4;
		Incr[21] = 3;
		Incr[22] = 4;
		Incr[23] = 4;
		Incr[24] = 8;
	}
#endregion
}
