/*
 * Binds a scaled signal to an S7 operand and an optional symbol path, and keeps the display name,
 * the Active flag and the symbol consistent as either one changes. The held S7Operand parses the
 * operand text, and text that leaves it empty makes the signal inactive. Changing the operand or
 * the data type name clears the symbol. The name follows the symbol or the operand only while it
 * is empty or still equals the value they last produced. Loading from XML or the serializer
 * assigns fields directly, so a load never renames the signal.
 */
using System;
using System.Xml;

using qualelia.Utility;
using qualelia.IoConfiguration;


/// <summary>
/// Class representing external S7-PLC data
/// </summary>	
[Serializable]	
public partial class S7AnalogSignal : ScaledSignal, IOperand
{
    protected string s7Symbol;
    protected S7Operand s7Operand;
    protected BrowseDisplayType displayType;


    public S7AnalogSignal(SignalLink parent, int index)
        : base(parent, index)
    {
        this.s7Symbol = "";
        this.s7Operand = new S7Operand("");
        this.Active = false;
        this.displayType = BrowseDisplayType.DEC;
    }

    public virtual string S7Symbol
    {
        get { return s7Symbol; }
        set
        {
            // The name is replaced only if it is empty or still equals the name derived from the
            // old symbol, so a name the user typed survives a symbol change.
            string tmp = S7SymbolHelper.GetSignalName(s7Symbol);
            if (String.Compare(name, tmp) == 0 || name.Length == 0)
                name = S7SymbolHelper.GetSignalName(value);
            s7Symbol = value;
        }
    }

    public virtual string S7OperandName
    {
        get { return s7Operand.GetLocalizedOperand(); }
        set
        {
            string oldOperand = null;
            string newOperand = null;

            // Both sides are compared after parsing and normalizing. A lower-case spelling of the
            // same operand therefore counts as no change and leaves the symbol and the name alone.
            oldOperand = s7Operand.GetLocalizedOperand();
            s7Operand.SetOperandText(value);
                 Active = ((s7Operand.GetEmptyFlag() == 0) ? true : false);
            newOperand = s7Operand.GetLocalizedOperand();

            if (String.Compare(oldOperand, newOperand) != 0)
            {
                // A new operand no longer matches the symbol, so the symbol is dropped. This goes
                // through the property, whose own name rule runs before the check below.
                this.S7Symbol = String.Empty;
                if (name.Length == 0 || String.Compare(oldOperand, name) == 0)
                    name = newOperand;
            }
        }
    }

    public virtual ConnectorDataType S7DataType
    {
        get { return (ConnectorDataType)s7Operand.GetDataTypeIndex(); }
        set { s7Operand.SetDataTypeIndex((int)value); }
    }

    public virtual string S7DataTypeString
    {
        get { return s7Operand.GetDataTypeName(); }
        set 
        {
            string oldDataType = null;
            oldDataType = s7Operand.GetDataTypeName();
            // SetDataTypeByName stores -1 when the name matches no table entry or its size differs
            // from the operand type's size. Any resulting change of the type name also clears the
            // symbol.
            s7Operand.SetDataTypeByName(value);
            if (String.Compare(oldDataType, s7Operand.GetDataTypeName()) != 0)
                this.S7Symbol = String.Empty;
        }
    }

    public virtual BrowseDisplayType S7DisplayType
    {
        get { return displayType; }
        set { displayType = value; }
    }

    public virtual S7Operand Operand
    {
        get { return s7Operand; }
    }

    /// <summary>
    /// A null connector clears only the symbol and keeps the operand. Otherwise the symbol is set
    /// first so its name rule runs. The operand and the type are then written to the S7Operand
    /// directly, bypassing S7OperandName so the fresh symbol is not cleared again.
    /// </summary>
    public virtual void SetS7Connector(S7Connector connector, bool bInteractive, bool bUseComment)
    {
        if (connector == null)
        {
            this.S7Symbol = String.Empty;
        }
        else
        {
            this.S7Symbol = connector.GetFullPathName();
            this.s7Operand.SetOperandText(connector.OperandName);
            this.s7Operand.SetDataTypeByName(connector.DataTypeAsString);
            this.Active = ((this.s7Operand.GetEmptyFlag() == 0) ? true : false);

            if (bInteractive)
            {
                // A non-empty comment becomes the name and the symbol path moves into Comment1.
                // Otherwise the comment goes to Comment1 and the name stays as the symbol rule
                // left it.
                if (bUseComment && connector.Comment.Length > 0)
                {
                    name = connector.Comment;
                    Comment1 = this.S7Symbol;
                }
                else
                {
                    Comment1 = connector.Comment;
                }
            }
        }
    }

    public override XmlElement CreateXmlElement(XmlDocument xmlDoc, bool bStoreComments)
    {
        XmlElement xmlEle = null;
        xmlEle = base.CreateXmlElement(xmlDoc, bStoreComments);

        XmlHelper.AddElement(xmlEle, "S7Symbol", this.S7Symbol);
        XmlHelper.AddElement(xmlEle, "S7Operand", this.s7Operand.GetOperandText());
        XmlHelper.AddElement(xmlEle, "S7DataType", (int)S7DataType);
        XmlHelper.AddElement(xmlEle, "S7DisplayType", (int)S7DisplayType);

        return xmlEle;
    }

    public override void LoadXml(XmlNode nodeHW, int version, bool bStoreComments)
    {
        base.LoadXml(nodeHW, version, bStoreComments);
        // The field is assigned directly rather than through S7Symbol, so loading never renames
        // the signal.
        this.s7Symbol = XmlHelper.LoadElementString(nodeHW, "S7Symbol", String.Empty);
        this.s7Operand.SetOperandText(XmlHelper.LoadElementString(nodeHW, "S7Operand", String.Empty));

        // This is applied after the operand text because parsing can reset the data type to the
        // operand's default. The current index is the fallback, and the value is clamped to the
        // range from -1 to the last table index.
        this.s7Operand.SetDataTypeIndex(XmlHelper.LoadElementInt(nodeHW, "S7DataType", this.s7Operand.GetDataTypeIndex()));
        this.displayType = (BrowseDisplayType)XmlHelper.LoadElementInt(nodeHW, "S7DisplayType", (int)displayType);
    }

    internal override void SerializeSettings(bool bRead, SignalSerializer serializer)
    {
        string tmp = null;
        string tmp2 = null;

        base.SerializeSettings(bRead, serializer);

        serializer.Exchange(bRead, 14, ref this.s7Symbol, string.Empty, 200);
        if (bRead)
        {
            tmp = String.Empty;
            // The write branch stores the operand text under key 16 and the data type name under
            // key 15. Without key 16, the value under key 14 is read again as operand text and the
            // symbol is cleared.
            if (serializer.Has(16)) // read s7OperandName
            {
                serializer.Exchange(bRead, 16, ref tmp, string.Empty, 100);
            }
            else
            {
                this.s7Symbol = String.Empty;
                serializer.Exchange(bRead, 14, ref tmp, string.Empty, 100);
            }
            this.s7Operand.SetOperandText(tmp);
            serializer.Exchange(bRead, 15, ref tmp, string.Empty, 10);
            this.s7Operand.SetDataTypeByName(tmp);
        }
        else
        {
            tmp2 = this.s7Operand.GetOperandText();
            serializer.Exchange(bRead, 16, ref tmp2, string.Empty, 100);

            tmp2 = this.s7Operand.GetDataTypeName();
            serializer.Exchange(bRead, 15, ref tmp2, string.Empty, 10);
        }               
    }
}
