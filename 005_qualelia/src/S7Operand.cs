using System;
using System.Collections.Generic;
using System.Text;
using qualelia.Logging;

/// <summary>
/// S7 operand syntax and converter.
/// </summary>
[Serializable]
public class S7Operand
{
    private bool isEmpty;   // true while the operand is empty or could not be parsed
    private int OpObTypIndex;   // bit index
    private int OpTypIndex;   // index of the operand type
    private int OpDataTypeIndex;     // negative if no data type is set
    private int[] OpAdr;  // [0] address or DB#, [1] address inside the parent area
    private string OpName;

    /// <summary>
    /// Converts English operand characters to the internal German ones.
    /// </summary>
    /// <param name="sOption">String that will be converted.</param>
    /// <returns>The converted string.</returns>
    private string RWS_conv_international(string sOption)
    {
        string newOption = null;
        newOption = sOption.ToUpper();
        newOption = newOption.Replace('I', 'E');
        newOption = newOption.Replace('Q', 'A');

        return newOption;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="input">data direction</param>
    /// <param name="db">address or DB number</param>
    /// <param name="addr">bit index for bit operands</param>
    /// <param name="dataType">data type</param>
    public S7Operand(bool input, int db, int addr, IoDataType dataType)
    {
        OpAdr = new int[2];

        OpAdr[0] = db;
        OpAdr[1] = -1;

        if (dataType == 0)
        {
            // create input or output bit operand

            if (input)
                OpTypIndex = 0;
            else
                OpTypIndex = 1;

            OpDataTypeIndex = 0;
            OpObTypIndex = addr;
        }
        else
        {
            OpObTypIndex = -1;

            int iSize = SignalBase.Incr[(int)dataType];
            if (iSize == 4)
            {
                OpTypIndex = 9;
            }
            else
            {
                OpTypIndex = iSize * 3;
            }
            if (!input)
                OpTypIndex += 1;
            OpDataTypeIndex = S7Tables.OperandTypes[OpTypIndex].defaultDataType;
        }

        OpName = this.FormatOperand();
        isEmpty = false;
    }

    /// <summary>
    /// Copy constructor.
    /// </summary>
    /// <param name="obj"></param>
    public S7Operand(S7Operand obj)
    {
        this.isEmpty = obj.isEmpty;
        this.OpTypIndex = obj.OpTypIndex;
        this.OpDataTypeIndex = obj.OpDataTypeIndex;
        this.OpObTypIndex = obj.OpObTypIndex;
        this.OpName = obj.OpName;
        OpAdr = new int[2];
        this.OpAdr[0] = obj.OpAdr[0];
        this.OpAdr[1] = obj.OpAdr[1];
    }

    /// <summary>
    /// Constructor for working operand.
    /// </summary>
    public S7Operand(string name)
    {
        isEmpty = true;

        OpTypIndex = OpDataTypeIndex = OpObTypIndex = -1;

        OpAdr = new int[2];

        SetOperandText(name);

        int defType;
        if (OpTypIndex >= 0)
        {
            defType = S7Tables.OperandTypes[OpTypIndex].defaultDataType;
        }
        else
            defType = 4;

        SetDataTypeIndex(defType);
    }

    /// <summary>
    /// Constructor for working operand with pre-determined data type.
    /// </summary>
    public S7Operand(string name, string sDataType)
    {
        isEmpty = true;

        OpTypIndex = OpDataTypeIndex = OpObTypIndex = -1;

        OpAdr = new int[2];

        SetOperandText(name);
        SetDataTypeByName(sDataType);
    }

    /// <summary>
    /// Constructor for working operand with pre-determined data type.
    /// </summary>
    public S7Operand(string name, int dataTypeIndex)
    {
        isEmpty = true;

        OpTypIndex = OpDataTypeIndex = OpObTypIndex = -1;

        OpAdr = new int[2];

        SetOperandText(name);
        SetDataTypeIndex(dataTypeIndex);
    }

    /// <summary>
    /// Returns the possible indexes of data types for the specified operand.
    /// </summary>
    /// <returns>Array with all possible data type indexes.</returns>
    public int[] GetCompatibleDataTypes()
    {
        System.Collections.Generic.List<int> pivot = null;
        pivot = new System.Collections.Generic.List<int>(S7Tables.DataTypes.Length);

        if (OpName == null || OpTypIndex < 0 || S7Tables.OperandTypes[OpTypIndex].size == -1)
        {
            for (int j = 0; j < S7Tables.DataTypes.Length; j++)
            {
                pivot.Add(j);
            }
        }
        else
        {
            for (int j = 0; j < S7Tables.DataTypes.Length; j++)
            {
                if (S7Tables.OperandTypes[OpTypIndex].size == S7Tables.DataTypes[j].size)
                    pivot.Add(j);
            }
        }

        return pivot.ToArray();
    }

    /// <summary>
    /// Gets the operand size.
    /// </summary>
    /// <returns>-1 if no size is defined, otherwise the size of the operand type.</returns>
    public int GetSize()
    {
        int retVal;

        if (OpName == null || OpTypIndex < 0 || S7Tables.OperandTypes[OpTypIndex].size == -1)
        {
            retVal = -1;
        }
        else
        {
            retVal = S7Tables.OperandTypes[OpTypIndex].size;
        }
        return retVal;
    }

    /// <summary>
    /// Gets the operand type index of the current S7 operand.
    /// </summary>
    public int GetOperandTypeIndex()
    {
        return OpTypIndex;
    }

    public bool SetOperandTypeIndex(int index)
    {
        if ((index >= 0) && (index < S7Tables.OperandTypes.Length))
        {
            OpTypIndex = index;
            return true;
        }
        else
            return false;
    }

    /// <summary>
    /// Gets the bit index of the current S7 operand.
    /// </summary>
    public int GetBitIndex()
    {
        return OpObTypIndex;
    }

    public bool SetBitIndex(int index)
    {
        if ((index >= 0) && (index < 8))
        {
            OpObTypIndex = index;
            return true;
        }
        else
            return false;
    }

    /// <summary>
    /// Gets the index into datatype-array.
    /// </summary>
    /// <returns>Index into datatype-array</returns>
    public int GetDataTypeIndex()
    {
        return OpDataTypeIndex;
    }

    public void SetDataTypeIndex(int datatypeIndex)
    {
        OpDataTypeIndex = System.Math.Min(System.Math.Max(-1, datatypeIndex), S7Tables.DataTypes.Length - 1);
    }

    public void SetDataTypeByName(string new_type)
    {
        int i;
        int iMatch = -1;

        i = 0;
        while (i < S7Tables.DataTypes.Length)
        {
            if (String.Compare(new_type, S7Tables.DataTypes[i].name, true) == 0)
            {
                iMatch = i;
                break;
            }
            ++i;
        }

        if ((iMatch >= 0) &&
            (OpTypIndex >= 0) && (S7Tables.OperandTypes[OpTypIndex].size != S7Tables.DataTypes[iMatch].size)) iMatch = -1;

        OpDataTypeIndex = iMatch;
        return;
    }

    /// <summary>
    /// Gets the int that is stored at the specified index in the index/int array of the operand.
    /// </summary>
    /// <param name="index">Index of the index/int array where to read from.</param>
    public int GetOffset(int index)
    {
        return OpAdr[index];
    }

    /// <summary>
    /// Sets the int at the specified index in the index/int array of the operand to the specified value.
    /// </summary>
    /// <param name="index">Index of the index/int array where to write to.</param>
    /// <param name="value">Value to write.</param>
    public bool SetOffset(int index, int value)
    {
        if (index < 0 || index > 1 || value < 0)
            return false;
        
        OpAdr[index] = value;
        return true;
    }

    public double GetMinScale()
    {
        double retVal;
        if (OpDataTypeIndex >= 0 && OpDataTypeIndex < S7Tables.DataTypes.Length)
        {
            retVal = S7Tables.DataTypes[OpDataTypeIndex].minScale;
        }
        else
        {
            retVal = S7Tables.DataTypes[6].minScale;
        }
        return retVal;
    }

    public double GetMaxScale()
    {
        double retVal;
        if (OpDataTypeIndex >= 0 && OpDataTypeIndex < S7Tables.DataTypes.Length)
        {
            retVal = S7Tables.DataTypes[OpDataTypeIndex].maxScale;
        }
        else
        {
            retVal = S7Tables.DataTypes[6].maxScale;
        }
        return retVal;
    }

    /// <summary>
    /// Gets the empty flag.
    /// </summary>
    /// <returns>
    /// 1 if the operand is empty or invalid, otherwise 0.
    /// </returns>
    public int GetEmptyFlag()
    {
        int iRetVal;
        if (this.isEmpty == true)
        {
            iRetVal = 1;
        }
        else
        {
            iRetVal = 0;
        }
        return iRetVal;
    }

    /// <summary>
    /// Builds the operand syntax from the members and returns it.
    /// </summary>
    /// <returns>Returns the operand syntax or an empty string.</returns>
    public string FormatOperand()
    {
        string r = null;
        object[] pivot = null;
        object[] pivot1 = null;
        pivot = null;
        pivot1 = null;

        if (!this.SetOperandTypeIndex(this.OpTypIndex))
        {
            r = String.Empty;
            return r;
        }
        r = String.Empty;

        if (S7Tables.OperandTypes[OpTypIndex].parent == null)
        {
            if (S7Tables.OperandTypes[OpTypIndex].size == 0)
            {
                r = string.Format(
                    "{0} {1}.{2}",
                    S7Tables.OperandTypes[OpTypIndex].name,
                    OpAdr[0].ToString(),
                    OpObTypIndex.ToString());
            }
            else
            {
                r = string.Format(
                    "{0} {1}",
                    S7Tables.OperandTypes[OpTypIndex].name,
                    OpAdr[0].ToString());
            }
        }
        else
        {
            if (S7Tables.OperandTypes[OpTypIndex].size == 0)
            {
                pivot = new object[5];

                pivot[0] = S7Tables.OperandTypes[OpTypIndex].parent;
                pivot[1] = OpAdr[0].ToString();
                pivot[2] = S7Tables.OperandTypes[OpTypIndex].name;
                pivot[3] = OpAdr[1].ToString();
                pivot[4] = OpObTypIndex.ToString();

                r = string.Format(
                    "{0} {1}.{2} {3}.{4}",
                    pivot);
            }
            else
            {
                pivot1 = new object[4];

                pivot1[0] = S7Tables.OperandTypes[OpTypIndex].parent;
                pivot1[1] = OpAdr[0].ToString();
                pivot1[2] = S7Tables.OperandTypes[OpTypIndex].name;
                pivot1[3] = OpAdr[1].ToString();
                
                r = string.Format(
                    "{0} {1}.{2} {3}",
                    pivot1);
            }
        }

        return r;
    }

    /// <summary>
    /// Gets the data type name of this operand.
    /// </summary>
    public string GetDataTypeName()
    {
        string retVal;
        if (OpDataTypeIndex >= 0)
        {
            retVal = S7Tables.DataTypes[OpDataTypeIndex].name;
        }
        else
        {
            retVal = Localizer.GetString("error");
        }
        return retVal;
    }

    /// <summary>
    /// Gets the stored operand syntax.
    /// </summary>
    public string GetOperandText()
    {
        return OpName;
    }

    /// <summary>
    /// Parses the specified operand and stores its syntax.
    /// </summary>
    /// <param name="text">Operand to parse.</param>
    public void SetOperandText(string text)
    {
        string converted = null;
        converted = RWS_conv_international(text);
        OpName = NormalizeOperand(converted);
    }

    /// <summary>
    /// Resets this operand to an emtpy operand.
    /// </summary>
    public void Reset()
    {
        this.OpAdr[0] = -1;
        this.OpAdr[1] = -1;
        this.OpObTypIndex = -1;
        this.OpTypIndex = -1;
        this.isEmpty = true;
    }
    
    /// <summary>
    /// Gets the name of this operand.
    /// </summary>
    /// <returns>internationalized operand name.</returns>
    public string GetLocalizedOperand()
    {
        string newOption = null;

        if (!English)
             return this.OpName;
        else
        {
            newOption = this.OpName.Replace('E', 'I');
            newOption = newOption.Replace('A', 'Q');

            return newOption;
        }
    }

    /// <summary>
    /// Re-builds the operand syntax.
    /// </summary>
    public void UpdateOperandText()
    {
        this.OpName = FormatOperand();
    }

    /// <summary>
    /// Increments operand by the specified number.
    /// </summary>
    /// <param name="iIncValue">Value used for incrementation.</param>
    public void Advance(int iIncValue)
    {
        if (this.isEmpty || iIncValue <= 0)
            return;

        S7Tables.OperandTypeInfo op = S7Tables.OperandTypes[OpTypIndex];

        for (int i = 0; i < iIncValue; i++)
        {
            if (op.parent == null)
            {
                if (op.size == 0)
                {
                    OpObTypIndex++;
                    if (OpObTypIndex >= 8)
                    {
                        OpObTypIndex = 0;
                        OpAdr[0]++;
                    }
                }
                else
                {
                    OpAdr[0] += op.size;
                }
            }
            else
            {
                if (op.size == 0)
                {
                    OpObTypIndex++;
                    if (OpObTypIndex >= 8)
                    {
                        OpObTypIndex = 0;
                        OpAdr[1]++;
                    }
                }
                else
                {
                    OpAdr[1] += op.size;
                }
            }
        }
        this.UpdateOperandText();
    }

    /// <summary>
    /// Increments the operand by one.
    /// </summary>
    public void AdvanceOne()
    {
        Advance(1);
    }

    /// <summary>
    /// Internationlisation flag.
    /// </summary>
    public static bool English = true;

    private bool SetOperandName(string sName, bool topLevel)
    {
        int ii;

        ii = 0;
        while (ii < S7Tables.OperandTypes.Length)
        {
            if (string.Compare(sName, S7Tables.OperandTypes[ii].name, true) == 0 && (topLevel ? S7Tables.OperandTypes[ii].parent == null : S7Tables.OperandTypes[ii].parent != null))
            {
                if (this.OpDataTypeIndex < 0 || S7Tables.OperandTypes[ii].size != -1 && S7Tables.DataTypes[this.OpDataTypeIndex].size != S7Tables.OperandTypes[ii].size)
                    this.OpDataTypeIndex = S7Tables.OperandTypes[ii].defaultDataType;
                this.OpTypIndex = ii;
                return true;
            }
            ++ii;
        }
        return false;
    }

    /// <summary>
    /// Parses an operand.
    /// </summary>
    /// <param name="symbol">Symbol to parse.</param>
    /// <returns>New operand name. Old one if parsing was not successful.</returns>
    public string NormalizeOperand(string symbol)
    {
        S7OperandParser SY = null;
        string newName = null;
        
        Exception S7Exception = null;

        string symbolUppercase = null;
        symbolUppercase = symbol.ToUpper();

        try
        { 
            SY = new S7OperandParser(symbolUppercase);

            Reset();

            if (SetOperandName(SY.Segments[0], true))
            {
                // bit operand found
                if (S7Tables.OperandTypes[OpTypIndex].size == 0)
                {
                    OpAdr[0] = SY.ParseSegmentInRange(1, 0, 65535);
                    OpObTypIndex = SY.ParseSegmentInRange(2, 0, 7);
                }
                    // block operand with inner address found
                else if (S7Tables.OperandTypes[OpTypIndex].size == -1)
                {
                    OpAdr[0] = SY.ParseSegmentInRange(1, 1, 65535);
                    if (SetOperandName(SY.Segments[2], false))
                    {
                        OpAdr[1] = SY.ParseSegmentInRange(3, 0, 65535);
                        if (S7Tables.OperandTypes[OpTypIndex].size == 0)
                            OpObTypIndex = SY.ParseSegmentInRange(4, 0, 7);
                    }
                    else
                    {
                        // parsing not successful: return old one
                        return symbol;
                    }
                }
                    // sized operand found
                else
                    OpAdr[0] = SY.ParseSegmentInRange(1, 0, 65535);

                // operand is ok: build operand string
                isEmpty = false;
                newName = FormatOperand();
                return newName;
            }
        }
        catch (ConfigException pex)
        {
            S7Exception = pex;
            qualeliaLogger.DebugFormat("S7Request exception : {0}", S7Exception.Message);
        }
        catch (Exception generalException)
        {
            S7Exception = generalException;
            qualeliaLogger.DebugFormat("Unknown exception on operand : {0}", S7Exception.Message);
        }

        newName = symbol;

        return newName;
    }
}
