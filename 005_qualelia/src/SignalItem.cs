/*
 * Presents an analog signal read from the controller as a scaled data item for display and XML
 * storage. The three-argument constructor keeps the source signal and copies its data type, scale
 * offset and gain, so scaling matches the source. Symbol, time class, error code and identity are
 * then read from that source, while address and value come from this item's own offset and raw
 * value. Saving adds the source's id to the base XML element.
 */
using System;
using System.Xml;
using qualelia.Utility;
using qualelia;

[Serializable]
public class SignalItem : ScaledSignal, IDataItem
{
	/// <summary>
	/// Set only by the three-argument constructor; every member except DataId and RequestSignalId reads it, so they
	/// need that constructor.
	/// </summary>
	protected HPCiAnalogSignal requestSignal;

	public SignalItem (SignalLink configuration, int index, HPCiAnalogSignal sig) : base(configuration, index)
	{
        requestSignal = sig;
		Type = sig.Type;
        ScaleOffset = sig.ScaleOffset;
        ScaleGain = sig.ScaleGain;
        Active = true;
	}

    public SignalItem(SignalLink configuration, int index): 
        base(configuration, index)
    {
    }
	
	public string HPCiSymbol
	{
		get
		{
			return requestSignal.HPCiSymbol;
		}
	}

    public string Address
    {
        get
        {
            string res;
            // Uppercase hex without padding, e.g. offset 255 gives "0xFF".
            res = "0x" + this.offset.ToString("X");
            return res;
        }
    }

    public string DataTypeString
    {
        get
        {
            HPCiAnalogSignal reqSig = requestSignal;
            string res;
            switch (reqSig.Type)
            {
                case IoDataType.Int:
                    res = "INT";
                    break;
                case IoDataType.Float:
                    res = "FLOAT";
                    break;
                case IoDataType.DWord:
                    res = "DWORD";
                    break;
                case IoDataType.Byte:
                    res = "BYTE";
                    break;
                case IoDataType.Word:
                    res = "WORD";
                    break;
                case IoDataType.DInt:
                    res = "DINT";
                    break;
                // Types not listed fall back to this item's own type name rather than the
                // source's.
                default:
                    res = type.ToString();
                    break;
            }
            return res;
        }
    }

    public virtual string DataValue
    {
        get
        {
            string res;
            // Error code 0 means a valid reading; any other code shows the error text in place of
            // a number.
            if (requestSignal.HPCiErrorCode == 0)
            {
                float tempValue = rawValue;
				// Five significant digits: 123.456789 shows as 123.46, and 1234567 as 1.2346E+06.
				res = tempValue.ToString("g5");
			}
			else
			{
				res = HPCiErrorModule.GetErrorText(requestSignal.HPCiErrorCode);
			}
			return res;
		}
	}

    public int TimeClass
    {
        get
        {
            return requestSignal.TimeClass;
        }
    }

    public override int Timebase
    {
        get { return base.Timebase; }
    }

    public virtual string RequestSignalId
    {
        get
        {
            string res = (requestSignal != null) ? requestSignal.signalId.ToString() : string.Empty;
            return res;
        }
    }

    public virtual SignalBase RequestSignal
    {
        get
        {
            return requestSignal;
        }
    }

    public override SignalId DataId
    {
        get
        {
			// Falls back to this item's own id when no source signal was given.
			SignalId res = requestSignal != null? requestSignal.signalId: signalId;
			return res;
		}
	}

    public override XmlElement CreateXmlElement(XmlDocument doc, bool sync)
	{
		XmlElement res = null;
        res = base.CreateXmlElement(doc, sync);
        // Added after the base content so the saved item records which source signal it came from.
        XmlHelper.AddElement(res, "RequestSignal", this.RequestSignalId);
        return res;
    }
}
