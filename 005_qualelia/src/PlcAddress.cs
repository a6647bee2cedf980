/*
 * Holds one address split into type index, file number, element, optional member and optional bit,
 * all resolved against the Plc5Addressing tables. Parse resets the fields, fills them from text
 * and records a display text. Format rebuilds canonical text from the fields. The getters derive
 * word count, offset, bit and data type from the tables. Advance steps to the next element, member
 * or bit and reformats. IsEmpty reports whether the last Parse failed. ToString returns the stored
 * text, which for some valid inputs is the upper-cased input rather than Format's output.
 */
using System;
using System.Text;
using qualelia;

[Serializable]
public class PlcAddress
{
    public PlcAddress(string address)
    {
        this.Parse(address);
    }

    /// <summary>
    /// An empty string fails to parse, so a new default address is invalid with typeIndex -1.
    /// </summary>
    public PlcAddress()
    {
        this.Parse("");
    }

    public int GetTypeIndex()
    {
        return this.typeIndex;
    }

    public string GetFileName()
    {
        string result;
        if (this.typeIndex < 0)
        {
            result = string.Empty;
        }
        else if (this.typeIndex < 3)
        {
            result = Plc5Addressing.AddressTypes[this.typeIndex].fileType;
        }
        else
        {
            result = Plc5Addressing.AddressTypes[this.typeIndex].fileType + this.fileNr.ToString();
        }
        return result;
    }

    public int GetFileNr()
    {
        return this.fileNr;
    }

    public int GetElement()
    {
        return this.element;
    }

    public int GetBitIndex()
    {
        return this.bitIndex;
    }

    public int GetWordCount()
    {
        int result;
        if (this.typeIndex < 0)
        {
            result = 1;
        }
        else
        {
            // A PD element with size 164 spans 82 words; an unparsed address counts as one word.
            result = Plc5Addressing.AddressTypes[this.typeIndex].size / 2;
        }
        return result;
    }

    public int GetOffset()
    {
        int result;
        if (this.memberIndex < 0)
        {
            result = 0;
        }
        else
        {
            result = Plc5Addressing.AddressTypes[this.typeIndex].members[this.memberIndex].offset;
        }
        return result;
    }

    public int GetBit()
    {
        int result;
        // For a member this is its table bitNr, which is -1 for whole-value members such as ACC;
        // otherwise it is the parsed bit, or -1.
        if (this.memberIndex < 0)
        {
            result = this.bitIndex;
        }
        else
        {
            result = Plc5Addressing.AddressTypes[this.typeIndex].members[this.memberIndex].bitNr;
        }
        return result;
    }

    public string GetMemberName()
    {
        Plc5Addressing.MemberInfo[] members = null;
        string result;
        if (this.typeIndex >= 0 && this.memberIndex >= 0)
        {
            members = Plc5Addressing.AddressTypes[this.typeIndex].members;
            if (members != null && this.memberIndex < members.Length)
            {
                result = members[this.memberIndex].name;
            }
            else
            {
                result = string.Empty;
            }
        }
        else
        {
            result = string.Empty;
        }
        return result;
    }

    public int GetMemberIndex()
    {
        return this.memberIndex;
    }

    public IoDataType GetDataType()
    {
        Plc5Addressing.MemberInfo[] members = null;
        IoDataType result;
        // Checks run in order. No type gives Integer. Any bit gives Digital, which covers every
        // valid B address and forms such as "N7:0/3". Otherwise the member's type is used, or else
        // the file type's own type.
        if (this.typeIndex < 0)
        {
            result = IoDataType.Integer;
        }
        else if (this.bitIndex != -1)
        {
            result = IoDataType.Digital;
        }
        else
        {
            members = Plc5Addressing.AddressTypes[this.typeIndex].members;
            if (members != null && this.memberIndex < members.Length && this.memberIndex >= 0)
            {
                result = members[this.memberIndex].dataType;
            }
            else
            {
                result = Plc5Addressing.AddressTypes[this.typeIndex].type;
            }
        }
        return result;
    }

    public bool IsEmpty()
    {
        return this.invalid;
    }

    public bool Parse(string address)
    {
        bool result;
        Plc5Addressing.AddressType addressType = null;
        int i;
        int j;
        int n;
        int elementLength;
        char[] separators = null;
        string elementText;
        string fileNrText = null;
        elementText = null;
        // Fields are reset first. A failure partway through keeps those already filled, such as
        // typeIndex and fileNr, while invalid stays true.
        this.invalid = true;
        this.typeIndex = -1;
        this.fileNr = 0;
        this.element = 0;
        this.memberIndex = -1;
        this.bitIndex = -1;
        address = address.ToUpper().Trim();
        // text holds the upper-cased, trimmed input until a branch below replaces it with Format's
        // output.
        this.text = address;
        addressType = null;
        // Scanning from the last entry lets two-letter prefixes win: "BT9:0" matches BT before B
        // is tried.
        for (i = Plc5Addressing.AddressTypes.Length - 1; i >= 0; i--)
        {
            if (address.StartsWith(Plc5Addressing.AddressTypes[i].fileType))
            {
                this.typeIndex = i;
                addressType = Plc5Addressing.AddressTypes[i];
                break;
            }
        }
        if (this.typeIndex < 0)
        {
            result = false;
        }
        else
        {
            address = address.Substring(addressType.fileType.Length);
            separators = new char[]
            {
                ':',
                '/'
            };
            // The file part ends at the first ':' or '/'; accepting '/' here allows forms such as
            // "B3/37".
            n = address.IndexOfAny(separators);
            if (n < 0)
            {
                if (address.Length == 0)
                {
                    result = false;
                    return result;
                }
                n = address.Length;
            }
            if (this.typeIndex < 3)
            {
                this.fileNr = addressType.defaultFileNr;
            }
            else
            {
                fileNrText = address.Substring(0, n);
                // Other types need digits before the separator: "N7:0" gives file 7, while "N:0"
                // fails.
                if (!int.TryParse(fileNrText, out this.fileNr))
                {
                    result = false;
                    return result;
                }
            }
            // Fails when there is no separator or nothing follows it, as in "N7" or "N7:".
            if (n >= address.Length - 1)
            {
                result = false;
            }
            else
            {
                address = address.Substring(n + 1);
                elementLength = 0;
                j = 0;
                while (j < address.Length)
                {
                    if (address[j] == '.' || address[j] == '/')
                    {
                        break;
                    }
                    elementLength++;
                    j++;
                }
                if (elementLength == 0)
                {
                    result = false;
                }
                else
                {
                    elementText = address.Substring(0, elementLength);
                    // Digits are first checked as decimal, then reread in base 8 for octal types:
                    // "I:17" gives 15, and "I:18" fails in Convert.
                    if (!int.TryParse(elementText, out this.element))
                    {
                        result = false;
                    }
                    else
                    {
                        if (addressType.octal)
                        {
                            try
                            {
                                this.element = Convert.ToInt32(elementText, 8);
                            }
                            catch (Exception)
                            {
                                result = false;
                                return result;
                            }
                        }
                        address = address.Substring(elementLength);
                        // A B address with nothing after the element treats that number as a bit
                        // count. "B3/37" becomes word 2, bit 5, and "B3:2" becomes word 0, bit 2;
                        // text keeps the input form.
                        if (address.Length == 0 && addressType.fileType == "B")
                        {
                            this.bitIndex = this.element % 16;
                            this.element /= 16;
                            this.invalid = false;
                            result = true;
                        }
                        else if (addressType.members != null)
                        {
                            // Structured types accept only ".NAME" with an exact member name; for
                            // example, "T4:0.DN" sets memberIndex 2. A missing or unknown name, or
                            // a '/' bit, fails.
                            if (address.Length > 0 && address[0] == '.')
                            {
                                address = address.Substring(1);
                                for (int k = 0; k < addressType.members.Length; k++)
                                {
                                    if (address == addressType.members[k].name)
                                    {
                                        this.memberIndex = k;
                                        this.invalid = false;
                                        this.text = this.Format();
                                        result = true;
                                        return result;
                                    }
                                }
                            }
                            result = false;
                        }
                        else if (address.Length > 0 && address[0] == '/')
                        {
                            address = address.Substring(1);
                            if (!int.TryParse(address, out this.bitIndex))
                            {
                                result = false;
                            }
                            else
                            {
                                if (addressType.octal)
                                {
                                    try
                                    {
                                        this.bitIndex = Convert.ToInt32(address, 8);
                                    }
                                    catch (Exception)
                                    {
                                        result = false;
                                        return result;
                                    }
                                }
                                this.invalid = false;
                                result = true;
                            }
                        }
                        else
                        {
                            // A plain type with no suffix is valid, and its text becomes
                            // canonical, so "n7:05" reads back as "N7:5".
                            this.invalid = false;
                            this.text = this.Format();
                            result = true;
                        }
                    }
                }
            }
        }
        return result;
    }

    public string Format()
    {
        StringBuilder stringBuilder = null;
        Plc5Addressing.AddressType addressType = null;
        string result;
        if (this.typeIndex < 0)
        {
            result = string.Empty;
        }
        else
        {
            stringBuilder = new StringBuilder();
            addressType = Plc5Addressing.AddressTypes[this.typeIndex];
            stringBuilder.Append(addressType.fileType);
            if (addressType.index > 2 && this.fileNr >= 0)
            {
                stringBuilder.Append(this.fileNr.ToString());
            }
            stringBuilder.Append(":");
            if (addressType.octal)
            {
                stringBuilder.Append(Convert.ToString(this.element, 8));
            }
            else
            {
                stringBuilder.Append(this.element.ToString());
            }
            if (addressType.members != null && this.memberIndex >= 0 && this.memberIndex < addressType.members.Length)
            {
                stringBuilder.Append("." + addressType.members[this.memberIndex].name);
            }
            if (this.bitIndex != -1)
            {
                if (addressType.octal)
                {
                    stringBuilder.Append("/" + Convert.ToString(this.bitIndex, 8));
                }
                else
                {
                    stringBuilder.Append("/" + this.bitIndex.ToString());
                }
            }
            result = stringBuilder.ToString();
        }
        return result;
    }

    public override string ToString()
    {
        return this.text;
    }

    public void Advance(int nrElem)
    {
        // Only a valid address moves, and it stops at maxElement - 1 rather than wrapping to the
        // start.
        if (!this.invalid && nrElem > 0)
        {
            if (this.typeIndex >= 0)
            {
                Plc5Addressing.MemberInfo[] members = Plc5Addressing.AddressTypes[this.typeIndex].members;
                if (members != null)
                {
                    // A valid structured address always has a member, so memberIndex is a real
                    // index here. The loop moves to the next member of the same kind, digital or
                    // not, wrapping to member 0 of the next element. From "T4:0.DN" it skips PRE
                    // and ACC and lands on "T4:1.EN"; from "T4:0.PRE" it reaches "T4:0.ACC".
                    bool startIsDigital = members[this.memberIndex].dataType == IoDataType.Digital;
                    for (; ; )
                    {
                        this.memberIndex++;
                        if (this.memberIndex == members.Length)
                        {
                            if (this.element < Plc5Addressing.AddressTypes[this.typeIndex].maxElement - 1)
                            {
                                this.memberIndex = 0;
                                this.element++;
                            }
                            else
                            {
                                // On the last element the loop stops at the last member, even when
                                // its kind differs from the starting member.
                                this.memberIndex--;
                                break;
                            }
                        }
                        bool memberIsDigital = members[this.memberIndex].dataType == IoDataType.Digital;
                        if (startIsDigital == memberIsDigital)
                        {
                            break;
                        }
                    }
                }
                else if (this.bitIndex != -1)
                {
                    // Bits run 0 to 15 per word. Bit 15 moves to bit 0 of the next element, except
                    // on the last element, where it stays at 15.
                    this.bitIndex++;
                    if (this.bitIndex >= 16)
                    {
                        if (this.element < Plc5Addressing.AddressTypes[this.typeIndex].maxElement - 1)
                        {
                            this.bitIndex = 0;
                            this.element++;
                        }
                        else
                        {
                            this.bitIndex--;
                        }
                    }
                }
                else if (this.element < Plc5Addressing.AddressTypes[this.typeIndex].maxElement - 1)
                {
                    this.element++;
                }
                // After a step the text is canonical, so "B3:2" becomes "B3:0/3".
                this.text = this.Format();
            }
        }
    }

    /// <summary>
    /// True until a Parse succeeds; IsEmpty returns it.
    /// </summary>
    private bool invalid;

    /// <summary>
    /// Index into Plc5Addressing.AddressTypes, or -1 when no prefix matched.
    /// </summary>
    private int typeIndex;

    private int fileNr;

    /// <summary>
    /// For B bit-count addresses, this is the word number after dividing by 16.
    /// </summary>
    private int element;

    /// <summary>
    /// -1 when the address names no member.
    /// </summary>
    private int memberIndex;

    /// <summary>
    /// -1 when there is no bit. It is set by a '/' suffix, by the B split, or by Advance.
    /// </summary>
    private int bitIndex;

    /// <summary>
    /// Returned by ToString.
    /// </summary>
    private string text;
}
