/*
 * Static helpers that map MessageCycleTime values to localized texts and to numeric parameters.
 * The three text lookups build a resource key from the low byte of a value, written as two
 * uppercase hex digits, and pass it to Localizer.CoreTranslation. Interval, size and bit are
 * computed from the enum's integer value by quotient and remainder by 16. Flag, length, offset and
 * code come from explicit switch tables over the ten fast modes. ToWireByte and FromWireByte
 * convert between enum values and bytes, with two modes given special byte values in both
 * directions.
 */
using System;

/// <summary>
/// texts and sizes of the FOB fast modes
/// </summary>
public class FobFastTables
{
    #region public methods
    public static string GetFastModeName(MessageCycleTime mode)
    {
        string sRet = null;

        // Example: a mode whose integer value is 0x115 uses only its low byte, giving the key
        // StrFobFastMode15.
        string sKey = "StrFobFastMode" + ((((int)mode) & 0xFF).ToString("X2"));
        sRet = Localizer.CoreTranslation(sKey);

        // A missing translation falls back to the text under StrFobFastMode00 via
        // Localizer.Translate instead of returning null.
        if (sRet == null)
            return Localizer.Translate("StrFobFastMode00");
        else
            return sRet;
    }
    public static string GetFastErrorText(int errorCode)
    {
        String sRet = null;

        string sKey = "StrFobFastErrorCode" + ((errorCode & (0xFF)).ToString("X2")); //erste 8 Bit

        sRet = Localizer.CoreTranslation(sKey);

        // Unknown codes give an empty string, unlike GetFastModeName, which has a fallback text.
        if (sRet == null)
            return string.Empty;
        else
            return sRet;
    }

    public static string GetFastInfoText(int info)
    {
        String sRet = null;

        // Same key scheme as the error texts, using only bits 0 to 7 of info.
        sRet = Localizer.CoreTranslation("StrFobFastInfo" + ((info & 0xFF).ToString("X2")));
        if (sRet == null)
            return string.Empty;
        else
            return sRet;

    }
    #endregion

    #region extension methods
    /// <summary>
    /// FobFMode has the fixed value 10000. For other modes the quotient by 16 scales the result
    /// linearly and the remainder picks a power of two. Example: value 21 gives 21/16+1=2 and a
    /// shift of 21%16-5=0, so 2*500*1=1000.
    /// </summary>
    public static int GetFastModeInterval(MessageCycleTime speedMode)
    {
        if (speedMode == MessageCycleTime.FobFMode)
            return 10000;
        else
        {
            int modeval = (int)speedMode;
            return ((modeval / 16) + 1) * 500 * (1 << ((modeval % 16) - 5));
        }
    }
    /// <summary>
    /// FobFMode gives 0, and values above 16 get one extra doubling. Example: 6 gives
    /// 1&lt;&lt;9=512, while 22 gives 22%16=6 and 1&lt;&lt;10=1024.
    /// </summary>
    public static int GetFastModeSize(MessageCycleTime speedMode)
    {
        if (speedMode == MessageCycleTime.FobFMode)
            return 0;
        else
        {
            int modeval = (int)speedMode;
            if (modeval > 16)
                return (1 << ((modeval % 16) + 4));
            else
                return (1 << ((modeval % 16) + 3));
        }
    }
    /// <summary>
    /// Only the remainder by 16 counts, so the values 6 and 22 both give 1&lt;&lt;7=128.
    /// </summary>
    public static int GetFastModeBit(MessageCycleTime speedMode)
    {
        return 1 << ((((int)speedMode) % 16) + 1);
    }
    public static bool IsFastModeAbove16(MessageCycleTime speedMode)
    {
        return ((int)speedMode) > 16;
    }

    /// <summary>
    /// Each of the ten fast modes yields 64; FobFMode and any other value yield 0.
    /// </summary>
    public static int GetFastModeFlag(MessageCycleTime speedMode)
    {
        switch (speedMode)
        {
            case MessageCycleTime.Msg05_50usec:
            case MessageCycleTime.Msg06_100usec:
            case MessageCycleTime.Msg07_200usec:
            case MessageCycleTime.Msg08_400usec:
            case MessageCycleTime.Msg09_800usec:
            case MessageCycleTime.Msg15_100usec:
            case MessageCycleTime.Msg16_200usec:
            case MessageCycleTime.Msg17_400usec:
            case MessageCycleTime.Msg18_800usec:
            case MessageCycleTime.Msg19_1600usec:
                return 64;
            default:
                return 0;
        }
    }

    /// <summary>
    /// The Msg15 to Msg18 entries share their lengths with Msg06 to Msg09, but their offsets below
    /// differ.
    /// </summary>
    public static int GetFastModeLength(MessageCycleTime speedMode)
    {
        switch (speedMode)
        {
            case MessageCycleTime.Msg05_50usec:
                return 192;
            case MessageCycleTime.Msg06_100usec:
                return 320;
            case MessageCycleTime.Msg07_200usec:
                return 576;
            case MessageCycleTime.Msg08_400usec:
                return 1088;
            case MessageCycleTime.Msg09_800usec:
                return 2112;
            case MessageCycleTime.Msg15_100usec:
                return 320;
            case MessageCycleTime.Msg16_200usec:
                return 576;
            case MessageCycleTime.Msg17_400usec:
                return 1088;
            case MessageCycleTime.Msg18_800usec:
                return 2112;
            case MessageCycleTime.Msg19_1600usec:
                return 4160;
            default:
                return 0;
        }
    }

    /// <summary>
    /// A separate table, not derived from the lengths. A new mode needs entries here, in
    /// GetFastModeLength, GetFastModeFlag and GetFastModeCode.
    /// </summary>
    public static int GetFastModeOffset(MessageCycleTime speedMode)
    {
        switch (speedMode)
        {
            case MessageCycleTime.Msg05_50usec:
                return 200;
            case MessageCycleTime.Msg06_100usec:
                return 336;
            case MessageCycleTime.Msg07_200usec:
                return 608;
            case MessageCycleTime.Msg08_400usec:
                return 1152;
            case MessageCycleTime.Msg09_800usec:
                return 2240;
            case MessageCycleTime.Msg15_100usec:
                return 328;
            case MessageCycleTime.Msg16_200usec:
                return 592;
            case MessageCycleTime.Msg17_400usec:
                return 1120;
            case MessageCycleTime.Msg18_800usec:
                return 2176;
            case MessageCycleTime.Msg19_1600usec:
                return 4288;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Unlisted values, FobFMode included, return 1, the same code as Msg05_50usec.
    /// </summary>
    public static int GetFastModeCode(MessageCycleTime speedMode)
    {
        switch (speedMode)
        {
            case MessageCycleTime.Msg05_50usec:
                return 1;
            case MessageCycleTime.Msg06_100usec:
                return 2;
            case MessageCycleTime.Msg07_200usec:
                return 4;
            case MessageCycleTime.Msg08_400usec:
                return 8;
            case MessageCycleTime.Msg09_800usec:
                return 16;
            case MessageCycleTime.Msg15_100usec:
                return 2;
            case MessageCycleTime.Msg16_200usec:
                return 4;
            case MessageCycleTime.Msg17_400usec:
                return 8;
            case MessageCycleTime.Msg18_800usec:
                return 16;
            case MessageCycleTime.Msg19_1600usec:
                return 32;
            default:
                return 1;
        }
    }

    /// <summary>
    /// Msg18_800usec and Msg19_1600usec use special byte values. Every other mode is cast directly,
    /// which keeps only its low byte.
    /// </summary>
    public static byte ToWireByte(MessageCycleTime speedMode)
    {
        if (speedMode == MessageCycleTime.Msg18_800usec)
            return 171;
        else if (speedMode == MessageCycleTime.Msg19_1600usec)
            return 38;
        else
            return (byte)speedMode;
    }

    /// <summary>
    /// Inverse of ToWireByte: the two special bytes are mapped back first, and any other byte is
    /// cast to the enum unchanged.
    /// </summary>
    public static MessageCycleTime FromWireByte(byte value)
    {
        if (value == 171)
            return MessageCycleTime.Msg18_800usec;
        else if (value == 38)
            return MessageCycleTime.Msg19_1600usec;
        else
            return (MessageCycleTime)value;
    }
    #endregion
}
