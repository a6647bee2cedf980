/*
 * Presents a single digital bit from the controller as an unscaled data item. The three-argument
 * constructor keeps the source signal and marks the item active. Symbol, error code, time class
 * and identity are read from that source, while address, value and bit number come from this
 * item's own offset, raw value and FindLowestBitIndex. Saving adds the source's id to the base XML
 * element.
 */
using System;
using System.Xml;
using qualelia.Utility;
using qualelia;

[Serializable]
public class BitItem : SignalBase, IDataItem
{
    /// <summary>
    /// Stays null after the two-argument constructor, and every member except DataId and RequestSignalId needs it set.
    /// </summary>
    protected HPCiDigitalSignal requestSignal;

    public BitItem(SignalLink configuration, int index, HPCiDigitalSignal sig) :
        base(configuration, index)
    {
        requestSignal = sig;	
		Active = true;
	}

    public BitItem(SignalLink configuration, int index) : 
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
            res = "0x" + this.offset.ToString("X");
            return res;
        }
    }

    public virtual string DataValue
    {
        get
        {
            string res;
            if(requestSignal.HPCiErrorCode == 0)
            {
                float tempValue = rawValue;
                // Uses default float formatting rather than the analog item's five significant
                // digits.
                res = tempValue.ToString();
            }
            else
            {
                res = HPCiErrorModule.GetErrorText(requestSignal.HPCiErrorCode);
            }
            return res;
        }
    }

    public int BitNr
    {
        get
        {
            return this.FindLowestBitIndex();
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
			// Uses this item's own id when no source signal was given.
			SignalId res = requestSignal != null ? requestSignal.signalId : signalId;
			return res;
		}
	}

    public override XmlElement CreateXmlElement(XmlDocument doc, bool sync)
	{
		XmlElement res = null;
        res = base.CreateXmlElement(doc, sync);
        XmlHelper.AddElement(res, "RequestSignal", this.RequestSignalId);
		return res;
    }
}
