/*
 * A signal with a linear scaling, scaled = raw * gain + offset, plus two raw bounds exposed as X1
 * (rawMax) and X2 (rawMin). The fields are internal so that derived range classes can recompute
 * them together. The XML and serializer overrides persist these fields after the ones SignalBase
 * handles.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Runtime.InteropServices;

using qualelia;
using qualelia.Utility;

[Serializable]
public class ScaledSignal : SignalBase
{
	internal double scaleOffset;
	internal double scaleGain;

	internal double rawMax;
	internal double rawMin;

	public ScaledSignal(SignalLink ml, int i)
		: base(ml, i, false)
	{
		rawMax = 32767;
		rawMin = -32768;
		scaleOffset = 0;
		scaleGain = 1;
	}

	public virtual double ScaleOffset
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
		}
	}

	public virtual double ScaleGain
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
		}
	}
   
	public virtual double X1
	{
		get
		{
			double f;

			f = rawMax;
			return f;
		}
		set
		{
			rawMax = value;
		}
	}
	
	public virtual double X2
	{
		get
		{
			double f;

			f = rawMin;
			return f;
		}
		set
		{
			rawMin = value;
		}
	}
	public virtual float CurrentScaledValue
	{
		get
		{
			// The result is narrowed to float; for example, raw 100 with gain 0.5 and offset 2
			// gives 52.
			return (float)(CurrentValue * scaleGain + scaleOffset);
		}
	}
	
	public override XmlElement CreateXmlElement(XmlDocument doc, [MarshalAs(UnmanagedType.U1)] bool isForTemplate)
//virtual
	{
		XmlElement e = null;
		e = base.CreateXmlElement(doc, isForTemplate);
		XmlHelper.AddElement(e, "ScaleOffset", scaleOffset);
		XmlHelper.AddElement(e, "ScaleGain", scaleGain);
		XmlHelper.AddElement(e, "X1", rawMax);
		XmlHelper.AddElement(e, "X2", rawMin);
		return e;
	}
	
	public override void LoadXml(XmlNode node, int version, [MarshalAs(UnmanagedType.U1)] bool bStore)
//virtual
	{
		base.LoadXml(node, version, bStore);
		// Absent elements fall back to offset 0, gain 1, X1 10 and X2 -10, not to the
		// constructor's 32767 and -32768.
		scaleOffset = XmlHelper.LoadElementDouble(node, "ScaleOffset", 0);
		scaleGain = XmlHelper.LoadElementDouble(node, "ScaleGain", 1);
		rawMax = XmlHelper.LoadElementDouble(node, "X1", 10);
		rawMin = XmlHelper.LoadElementDouble(node, "X2", -10);
	}

	internal override void SerializeSettings([MarshalAs(UnmanagedType.U1)] bool toGui, SignalSerializer p)
//virtual
	{
		
		
		base.SerializeSettings(toGui, p);
		if (toGui)
		{
			// When the serializer has ScaleGain, gain and offset are exchanged as they are.
			// Otherwise an Int or Word signal's Min/Max pair is converted into gain and offset.
			if (p.Has(SignalType.ScaleGain))
			{
				p.Exchange(toGui, SignalType.ScaleGain, ref scaleGain, scaleGain, -1e+35, 1e+035);
				p.Exchange(toGui, SignalType.ScaleOffset, ref scaleOffset, scaleOffset, -1e+35, 1e+035);
			}
			else
			{
				if (p.Has(SignalType.Min))
				{
					if (type == IoDataType.Int || type == IoDataType.Word)
					{
						double d  = 32767;
						double d1 = -32768;
						p.Exchange(toGui, SignalType.Min, ref d1, d1, -1e+35, 1e+035);
						p.Exchange(toGui, SignalType.Max, ref d, d,  -1e+35, 1e+035);
						// If both values sit at the exchange bounds, the identity scale is used.
						if (d1 == -1e+035 && d == 1e+035)
						{
							scaleGain = 1;
							scaleOffset = 0;
						}
						else
						{
							// This maps raw -32768 to d1 and raw 32767 to d. Example: d1 -10 and d
							// 10 give gain 20/65535 and offset 10/65535, and -32768 * gain +
							// offset is exactly -10.
							scaleGain = (d - d1) / 65535;
							scaleOffset = (d1 * 32767 + 32768 * d) / 65535;
						}
					}
				}
			}
		}
		else
		{
			p.Exchange(toGui, SignalType.ScaleGain, ref scaleGain, scaleGain, -1e+35, 1e+035);
			p.Exchange(toGui, SignalType.ScaleOffset, ref scaleOffset, scaleOffset, -1e+35, 1e+035);
		}
	}    
}
