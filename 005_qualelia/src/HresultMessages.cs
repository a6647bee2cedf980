/*
 * Turns HRESULT codes into readable text. HresultToMessage first maps zero and a set of OPC DA
 * codes to localized strings. For other codes it lets Marshal.ThrowExceptionForHR build an
 * exception and returns that exception's message, falling back to the code in hex.
 * UnwrapHresultMessage pulls a hex code from the end of a "Create Instance Failed:" message and
 * passes it to HresultToMessage.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;

/// <summary>
/// readable texts for OPC error codes (HRESULT)
/// </summary>
public class HresultMessages
{
    /// <summary>
    /// The unchecked casts keep these 0xC004... bit patterns as negative int values, which is how
    /// failure codes arrive in the switch.
    /// </summary>
    private const int OPC_E_INVALIDHANDLE = unchecked((int)0xC0040001);
    private const int OPC_E_BADTYPE = unchecked((int)0xC0040004);
    private const int OPC_E_PUBLIC = unchecked((int)0xC0040005);
    private const int OPC_E_BADRIGHTS = unchecked((int)0xC0040006);
    private const int OPC_E_UNKNOWNITEMID = unchecked((int)0xC0040007);
    private const int OPC_E_INVALIDITEMID = unchecked((int)0xC0040008);
    private const int OPC_E_INVALIDFILTER = unchecked((int)0xC0040009);
    private const int OPC_E_UNKNOWNPATH = unchecked((int)0xC004000A);
    private const int OPC_E_RANGE = unchecked((int)0xC004000B);
    private const int OPC_E_DUPLICATENAME = unchecked((int)0xC004000C);
    private const int OPC_E_INVALIDCONFIG = unchecked((int)0xC0040010);
    private const int OPC_E_NOTFOUND = unchecked((int)0xC0040011);
    private const int OPC_E_INVALID_PID = unchecked((int)0xC0040203);
    /// <summary>
    /// Success codes are positive and raise no exception below, so the switch is their only route
    /// to a translated text.
    /// </summary>
    private const int OPC_S_UNSUPPORTEDRATE = 0x0004000D;
    private const int OPC_S_INUSE = 0x0004000F;

    /// <summary>
    /// returns a readable text for an HRESULT
    /// </summary>
    public static string HresultToMessage(int hresult)
    {
        switch (hresult)
        {
            // Zero yields an empty string rather than a hex text.
            case 0:
                return string.Empty;
            case OPC_S_UNSUPPORTEDRATE:
                return Localizer.Translate("OPCErrorUnsupportedDataRate");
            case OPC_S_INUSE:
                return Localizer.Translate("OPCErrorInUse");
            case OPC_E_BADRIGHTS:
                return Localizer.Translate("OPCErrorBadRights");
            case OPC_E_BADTYPE:
                return Localizer.Translate("OPCErrorBadType");
            case OPC_E_DUPLICATENAME:
                return Localizer.Translate("OPCErrorDuplicateName");
            case OPC_E_INVALIDCONFIG:
                return Localizer.Translate("OPCErrorInvalidConfig");
            case OPC_E_INVALIDFILTER:
                return Localizer.Translate("OPCErrorInvalidFilter");
            case OPC_E_INVALIDHANDLE:
                return Localizer.Translate("OPCErrorInvalidHandle");
            case OPC_E_INVALIDITEMID:
                return Localizer.Translate("OPCErrorInvalidItemID");
            case OPC_E_INVALID_PID:
                return Localizer.Translate("OPCErrorInvalidProperty");
            case OPC_E_NOTFOUND:
                return Localizer.Translate("OPCErrorNotFound");
            case OPC_E_PUBLIC:
                return Localizer.Translate("OPCErrorPublic");
            case OPC_E_RANGE:
                return Localizer.Translate("OPCErrorOutOfRange");
            case OPC_E_UNKNOWNITEMID:
                return Localizer.Translate("OPCErrorUnknowItemID");
            case OPC_E_UNKNOWNPATH:
                return Localizer.Translate("OPCErrorUnknownPath");
        }

        try
        {
            // Failure codes, which are negative, throw here, and the exception's message becomes
            // the result.
            Marshal.ThrowExceptionForHR(hresult);
        }
        catch (Exception ex)
        {
            return ex.Message;
        }
        // Reached for non-negative codes the switch does not list. Example: 1 gives "0x00000001".
        return "0x" + hresult.ToString("X8");
    }

    /// <summary>
    /// replaces the HRESULT at the end of a "Create Instance Failed:" message by its text
    /// </summary>
    public static string UnwrapHresultMessage(string message)
    {
        if (message.StartsWith("Create Instance Failed:"))
        {
            // The last "0x" is used, so an earlier one in the text is ignored.
            int pos = message.LastIndexOf("0x");
            if (pos != -1)
            {
                // Everything after "0x" is parsed. HexNumber allows surrounding whitespace and
                // turns 8-digit values with the high bit set into negative ints. Example: "Create
                // Instance Failed: 0xC0040007" maps to OPC_E_UNKNOWNITEMID and its translated
                // text.
                string hex = message.Substring(pos + 2, message.Length - pos - 2);
                try
                {
                    // Text that is not plain hex throws; the exception is swallowed and the
                    // original message is returned.
                    int hresult = int.Parse(hex, NumberStyles.HexNumber);
                    return HresultToMessage(hresult);
                }
                catch (Exception)
                {
                }
            }
        }
        return message;
    }
}
