/*
 * Splits an S7 operand string into at most five segments. A segment ends at a dot and at every
 * change between digit and non-digit characters, and whitespace is skipped. For example, "DB10.DBW
 * 4" becomes "DB", "10", "DBW", "4". ParseSegmentInRange turns one segment into an int and raises
 * ConfigException "ErrInS7Operand" with the operand text when the segment is missing, not numeric
 * or out of range.
 */
using System;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Windows.Forms;
using qualelia.Utility;

internal class S7OperandParser
{
    public string[] Segments;
    protected string operandText;
    public S7OperandParser(string Operand)
    {
        this.operandText = Operand;
        this.Segments = new string[5] {null,null,null,null,null};
        int pos =0;
        int seg= 0;
        char[] buf = new char[100];

        // The starting class comes from the first character, so a leading run causes no empty
        // flush.
        bool isDigit = Operand.Length > 0 ? char.IsDigit(Operand, 0) : false;

        for (int i = 0; i < Operand.Length && seg < Segments.Length; i++)
        {
            if(char.IsWhiteSpace(Operand,i)) continue;
            if (Operand[i] == '.')
            {
                // A dot with no pending characters, such as a leading dot or two dots in a row,
                // adds no empty segment.
                if (pos > 0)
                {
                    Segments[seg] = new string(buf, 0, pos);
                    seg++; pos = 0;
                }
                continue;
            }
            if (isDigit != char.IsDigit(Operand, i))
            {
                isDigit = !isDigit;
                if (pos > 0)
                {
                    Segments[seg] = new string(buf, 0, pos);
                    seg++; pos = 0;
                }
            }
            buf[pos]=Operand[i];
            pos++;
        }
        // Segments that were never filled stay null, and characters after the fifth segment are
        // dropped.
        if (pos > 0 && seg < Segments.Length)
        {
            Segments[seg] = new string(buf, 0, pos);
            seg++;
        }
    }
    public int ParseSegmentInRange(int segment, int minval, int maxval)
    {
        if (segment >= Segments.Length) ThrowInvalidOperand();
        int val = 0;
        try
        {
            // A null segment makes int.Parse throw, and that error is reported as an invalid
            // operand.
            val = int.Parse(Segments[segment]);
        }
        catch (Exception)
        {
            ThrowInvalidOperand();
        }
        if (val < minval || val > maxval)
            ThrowInvalidOperand();
        return val;
    }
    protected void ThrowInvalidOperand()
    {
        throw new ConfigException("ErrInS7Operand", operandText);
    }
}
