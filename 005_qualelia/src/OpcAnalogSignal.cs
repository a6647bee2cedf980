/*
 * Maps one analog value of an OPC server item onto a scaled signal. It holds the server item ID
 * and an optional index into an array-valued item, builds the item definition used to subscribe
 * it, and turns incoming item data into a float raw value with an HRESULT error code. The combined
 * ItemTag string, with the index written as "[n_]", is the one form written to XML and to the
 * settings serializer, and its setter splits it back into ID and index. UpdateFromItemData changes
 * the signal's state, while ReadSingleValue only converts a read result and returns it.
 */
using System;
using System.Xml;
using OPC;
using OPCDA.NET;
using System.Runtime.InteropServices;

using qualelia;
using qualelia.Utility;

/// <summary>
/// Three fields describe the OPC binding. An arrayIndex of -1 means the item is read as a scalar;
/// any other value picks that element of an array value.
/// </summary>
[Serializable]
public class OpcAnalogSignal : ScaledSignal, ISignalCommon
{
    #region Constructors, Properties and Members

	protected string itemID;
    protected int arrayIndex;
	protected int itemErrorCode;

	/// <summary>
	/// A new signal starts unbound: empty item ID, scalar access (-1), no error, and the signal
	/// data type set to Double.
	/// </summary>
	public OpcAnalogSignal(SignalLink parent, int i)
        : base(parent, i)
	{
		itemID = string.Empty;
		arrayIndex = -1;
		itemErrorCode = 0;
		type = IoDataType.Double;
	}

    public virtual string ItemTag
    {
        get
        {
            // Example: itemID "Tank.Level" with arrayIndex 3 gives "Tank.Level[3_]". The setter
            // only treats a tag ending in "_]" as carrying an index, so a server item name that
            // itself ends in "]" stays whole.
            if (arrayIndex == -1)
                return itemID;
            else
                return String.Format("{0}[{1}_]", itemID, arrayIndex.ToString());
        }

        set
        {
            if (value.EndsWith("_]"))
            {
                int i = value.LastIndexOf('[');
                itemID = value.Substring(0, i);
                string indexString = null;
                try
                {
                    // For "Tank.Level[3_]" (length 14), i is 10, so the substring starts at 11
                    // with length 14-10-3 = 1, giving "3". A non-numeric index such as "[x_]"
                    // falls back to -1, while itemID keeps the part before the bracket.
                    indexString = value.Substring(i + 1, value.Length - i - 3);
                    arrayIndex = int.Parse(indexString);
                }
                catch (Exception) { arrayIndex = -1; }
            }
            else
            {
                itemID = value;
				arrayIndex = -1;
            }
        }
    }

    /// <summary>
    /// ItemID and ArrayIndex set their fields directly with no parsing; ItemTag shows the
    /// combination on its next read.
    /// </summary>
    public virtual string ItemID
	{
        get { return itemID; }
        set { itemID = value; }
	}

    public virtual int ArrayIndex
	{
        get { return arrayIndex; }
        set { arrayIndex = value; }
	}

    public virtual int ItemErrorCode
	{
        get { return itemErrorCode; }
		set
		{
			// An unchanged code returns early, so the message text is only looked up on a change;
			// errorString then follows itemErrorCode, including code 0.
			if (itemErrorCode == value)
				return;
			
			itemErrorCode = value;

			// set text
            errorString = HresultMessages.HresultToMessage(itemErrorCode);
        }
	}
    #endregion

    /// <summary>
    /// Only itemID goes to the server, and the index is applied later when values arrive. The
    /// client handle is the bare signal number here, while digital signals offset theirs, and
    /// VT_EMPTY is passed as the variant type.
    /// </summary>
    public virtual OPCItemDef BuildItemDef()
	{
		OPCItemDef newItemDef = null;
		OPCItemDef returnValue = null;
            VarEnum reqRights;
            int customID;
            SignalId sigid = signalId;
            customID = (int)sigid.SignalNr;
		reqRights = VarEnum.VT_EMPTY;

        // make sure to distinguish between analog and digital
        newItemDef = new OPCItemDef(itemID, true, customID, reqRights);

		returnValue = newItemDef;

		return returnValue;
	}

    public virtual void UpdateFromItemData(qualelia.OPCItemData item)
	{
		// A failed item HRESULT is stored as the error and zeroes the raw value. Otherwise the
		// error is cleared first, and any exception during conversion, such as an index out of
		// range, becomes an HRESULT through Marshal.GetHRForException, again with the raw value
		// zeroed.
		if(HRESULTS.Failed(item.ErrorCode))
		{
			ItemErrorCode = item.ErrorCode;
			this.rawValue = 0.0f;
			return;
		}

		try
		{
			ItemErrorCode = 0;
			// "item.DataValue" is often an array (with only one entry for normal 
			// "scalar" variables) of the changed values of the array of subscribed items

			if(arrayIndex != -1)
			{	// Workaround/Fix for OPC AIs from OPC Businessmaster, test signals from OPC sample servers
				// read out the correct index
				Array array = item.DataValue as Array;
				this.rawValue = System.Convert.ToSingle(array.GetValue(arrayIndex));
			}
			else
				this.rawValue = System.Convert.ToSingle(item.DataValue);
		}
		catch (Exception ex)
		{
			// conversion error
			ItemErrorCode = Marshal.GetHRForException(ex);
			this.rawValue = 0.0f;
		}
	}


    /// <summary>
    /// Converts one read result without touching rawValue or ItemErrorCode. A failed item error and
    /// a conversion exception both yield 0, so the return value alone cannot tell a real 0 from a
    /// failure.
    /// </summary>
    public float ReadSingleValue(OPCItemState item)
	{
		float currentValue;
		if(HRESULTS.Succeeded(item.Error))
		{
			try
			{
				if(arrayIndex != -1)
				{	// Workaround/Fix for OPC AIs from OPC Businessmaster, test signals from OPC sample servers
					// read out the correct index
                    Array array = item.DataValue as Array;
					currentValue = System.Convert.ToSingle(array.GetValue(arrayIndex));
				}
				else
					currentValue = System.Convert.ToSingle(item.DataValue);
			}
			catch (Exception){ currentValue = 0.0f; }
		}
		else
			currentValue = 0.0f;

		return currentValue;
	}


	public override System.Xml.XmlElement CreateXmlElement(System.Xml.XmlDocument xmlDoc, bool export)
	{
		XmlElement myElement = null;
		myElement = base.CreateXmlElement(xmlDoc, export);

		// to create backwards compatibility, itemID and index have to be concatenated with []
		XmlHelper.AddElement(myElement, "ItemTag", ItemTag);
		return myElement;
	}

	public override void LoadXml(XmlNode node, int version, bool onlyOnline)
    {
        base.LoadXml(node, version, onlyOnline);

        ItemTag = XmlHelper.LoadElementString(node, "ItemTag");
    }

    #region cfg
    internal override void SerializeSettings(bool storing, SignalSerializer sw)
    {
        // The combined tag is exchanged as one string ahead of the base class settings.
        string tag = ItemTag;
        sw.Exchange(storing, 110, ref tag, tag, 200);
        if (storing)
            ItemTag = tag;
        base.SerializeSettings(storing, sw);
    }
    #endregion
}
