using System;
using System.Runtime.InteropServices;

/// <summary>
/// buffer sizes in bytes
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct IoSize
{
    /// <summary>
    /// digital input size in bytes
    /// </summary>
    public float digitalIn;

    /// <summary>
    /// digital output size in bytes
    /// </summary>
    public float digitalOut;

    /// <summary>
    /// analog input size in bytes
    /// </summary>
    public int analogIn;

    /// <summary>
    /// analog output size in bytes
    /// </summary>
    public int analogOut;

    /// <summary>
    /// checks against theoretic fob limit
    /// </summary>
    /// <param name="fobSize">max size of fob</param>
    /// <returns>true if not exceeding</returns>
    public bool FitsWithin(int fobSize)
    {
        int theoreticalFobSize = fobSize * 17;

        if ((digitalIn + analogIn > theoreticalFobSize)
            || (digitalOut + analogOut > theoreticalFobSize))
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    public bool CanAddSignal(int fobSize, bool input)
    {
        int theoreticalFobSize = fobSize*17;

        if (input)
        {
            if ((digitalIn + analogIn < theoreticalFobSize) && (analogIn <= 64))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            if ((digitalOut + analogOut < theoreticalFobSize) && (analogOut <= 64))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// bufferSize1 + bufferSize2
    /// </summary>
    /// <param name="param0">IoSize1</param>
    /// <param name="param1">IoSize2</param>
    /// <returns>the sum of both</returns>
    public static IoSize operator +(IoSize param0, IoSize param1)
    {
        IoSize result = new IoSize();

        result.digitalIn = param0.digitalIn + param1.digitalIn;
        result.digitalOut = param0.digitalOut + param1.digitalOut;
        result.analogIn = param0.analogIn + param1.analogIn;
        result.analogOut = param0.analogOut + param1.analogOut;

        return result;
    }

    /// <summary>
    /// equality operator
    /// </summary>
    /// <param name="a">compare a</param>
    /// <param name="b">compare b</param>
    /// <returns>if all sub-members are equal</returns>
    public static bool operator ==(IoSize a, IoSize b)
    {
        return a.analogIn == b.analogIn && a.analogOut == b.analogOut
               && a.digitalIn == b.digitalIn && a.digitalOut == b.digitalOut;
    }

    /// <summary>
    /// inequality operator
    /// </summary>
    /// <param name="a">compare a</param>
    /// <param name="b">compare b</param>
    /// <returns>if one sub-member is unequal</returns>
    public static bool operator !=(IoSize a, IoSize b)
    {
        return a.analogIn != b.analogIn || a.analogOut != b.analogOut
               || a.digitalIn != b.digitalIn || a.digitalOut != b.digitalOut;
    }
}
