/*
 * A scaled signal whose scaling can also be edited as a physical range instead of as gain and
 * offset. Setting Min or Max recomputes gain and offset so that raw -32768 maps to Min and raw
 * 32767 maps to Max. Setting ScaleGain or ScaleOffset recomputes Min and Max the other way, so the
 * two views stay consistent.
 */
using System;
using System.Windows.Forms;

using qualelia;
using qualelia.Utility;
using System.Xml;
using System.Runtime.InteropServices;

[Serializable]
public class RangedSignal : ScaledSignal, IChannel
{
	protected double min;
	protected double max;

	public RangedSignal(SignalLink ml, int i, double min, double max)
		: base(ml, i)
	{
		// Min is set before Max, so the first recomputation briefly uses max 0; the Max setter
		// then produces the final gain and offset.
		Min = min;
		Max = max;            
		rawMax = max;
		rawMin = min;
		this.type = IoDataType.Int;
	}
	public RangedSignal(SignalLink ml, int i)
		: base(ml, i)
	{
		Min = -32768;
		Max = 32767;
		rawMax = 32767;
		rawMin = -32768;
		this.type = IoDataType.Int;
	}
	
	public virtual double Min
	{
		get
		{
			double f;

			f = min;
			return f;
		}
		set
		{
			min = value;
			// Example: min 0 and max 65535 give gain 1 and offset 32768, so raw -32768 scales to 0
			// and raw 32767 scales to 65535.
			scaleGain = (max - min) / 65535;
			scaleOffset = min + 32768 * scaleGain;
		}
	}

	public virtual double Max
	{
		get
		{
			double f;

			f = max;
			return f;
		}
		set
		{
			max = value;
			scaleGain = (max - min) / 65535;
			scaleOffset = min + 32768 * scaleGain;
		}
	}
	public virtual double PhysMax
	{
		get
		{
			const int i = 0x7fff;

			return i;
		}
	}
	public virtual double PhysMin
	{
		get
		{
			const int i = -32768;

			return i;
		}
	}
	public virtual string PhysUnit
	{
		get
		{
			return "";
		}
	}

	public override double ScaleOffset
//virtual
	{
		get
		{
			double f;

			f = scaleOffset;
			return f;
		}
		set
		{
			scaleOffset = value;
			// This is the inverse of the Min/Max setters: min is the value raw -32768 scales to,
			// and max lies 65535 steps of gain above it.
			min = scaleOffset - 32768 * scaleGain;
			max = 65535 * scaleGain + min;
		}
	}
	
	public override double ScaleGain
//virtual
	{
		get
		{
			double f;

			f = scaleGain;
			return f;
		}
		set
		{
			scaleGain = value;
			min = scaleOffset - 32768 * scaleGain;
			max = 65535 * scaleGain + min;
		}
	}

	public override XmlElement CreateXmlElement(XmlDocument doc, [MarshalAs(UnmanagedType.U1)] bool isForTemplate)
//virtual
	{
		XmlElement e = null;
		e = base.CreateXmlElement(doc, isForTemplate);
		XmlHelper.AddElement(e, "Min", min);
		XmlHelper.AddElement(e, "Max", max);
		return e;
	}

	public override void LoadXml(XmlNode node, int version, [MarshalAs(UnmanagedType.U1)] bool bStore)
//virtual
	{
		base.LoadXml(node, version, bStore);
		// The fields are assigned directly, so no recomputation runs and gain and offset stay as
		// the base read them. A missing element keeps the current value.
		min = XmlHelper.LoadElementDouble(node, "Min", min);
		max = XmlHelper.LoadElementDouble(node, "Max", max);
	}

	internal override void SerializeSettings([MarshalAs(UnmanagedType.U1)] bool toGui, SignalSerializer p)
//virtual
	{
		
		base.SerializeSettings(toGui, p);
		double d;
		double d1 = Min;
		d  = Max;
		p.Exchange(toGui, SignalType.Min, ref d1, d1, -1e+35, 1e+035);
		p.Exchange(toGui, SignalType.Max, ref d, d,  -1e+35, 1e+035);
		// The values go back through the setters so that gain and offset follow the exchanged
		// range.
		Min = d1;
		Max = d;
		p.Exchange(toGui, SignalType.X1, ref rawMax, rawMax,  -1e+35, 1e+035);
		p.Exchange(toGui, SignalType.X2, ref rawMin, rawMin,  -1e+35, 1e+035);
	}
}
