/*
 * Localizer of the IO configuration model (004's Localizer is internal there). The texts are
 * plain strings; a key without a text returns the key itself. Pictures are blank placeholders.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

public static class Localizer
{
    /// <summary>
    /// Keys are matched case-sensitively with the default string comparer. Placeholders such as {0}
    /// and {1} are filled by GetString from its arguments, in order.
    /// </summary>
    private static readonly Dictionary<string, string> texts = new Dictionary<string, string>
    {
        { "ActFilterString", "Filter {0}" },
        { "ActGainFilterString", "Gain {0}, filter {1}" },
        { "AnxMessageTooLarge", "The message is too large" },
        { "AnxTooManyDataLines", "Too many data lines" },
        { "CannotLockGenUdp", "Cannot lock UDP connection {0} port {1}" },
        { "DpmsNoMoreAnalogRoom", "No more room for analog signal {0}" },
        { "DpmsNoMoreDigitalRoom", "No more room for digital signal {0}" },
        { "Drive", "Drive" },
        { "EmptySlot", "Empty slot" },
        { "DriverStatus", "Driver status 0x{0}" },
        { "ErrCreateIndexFile", "Error creating the index file of {0}: {1}" },
        { "ErrIELockedModule", "Module {0} ({1}) is locked" },
        { "ErrIEImport", "Error importing {0} at line {1}: {2}" },
        { "ErrInFileAtLine", "Error in file {0} at line {1}" },
        { "ErrMissingColumn", "Column {0} is missing" },
        { "ErrS7Addressbook", "Error reading the S7 address book {0}" },
        { "ErrSimadynAddressbook", "Error reading the Simadyn address book {0}" },
        { "ErrTooManyModules", "No more modules can be placed on this link" },
        { "ErrorLoadingIOConfig", "Error loading the I/O configuration {0}: {1}" },
        { "ErrorSavingIOConfig", "Error saving the I/O configuration {0}: {1}" },
        { "ErrorLoadingWagoTerminals", "Error loading the terminal catalog: {0}" },
        { "ErrorRetrievingLocalIPs", "Error retrieving the local IP addresses: {0}" },
        { "HPCiErrorUnexpected", "Unexpected error {0}" },
        { "InvalidPortList", "Invalid port list" },
        { "InvalidRegister", "Invalid register" },
        { "InvalidScopeSetupFile", "Invalid setup file" },
        { "Master", "Master" },
        { "Slave", "Slave" },
        { "MMCErrorReqTimeout", "Request timeout" },
        { "MMCErrorUnknown", "Unknown error {0}" },
        { "NoAddressbookLoaded", "No address book loaded" },
        { "NoOPCServersFound", "No OPC servers found" },
        { "NoS7AddressbookLoaded", "No S7 address book loaded" },
        { "NoSwap", "No swap" },
        { "SwapOnDatatype", "Swap on data type" },
        { "Swap16Bit", "Swap 16 bit" },
        { "Swap8Bit", "Swap 8 bit" },
        { "PSD_Off", "Off" },
        { "PSD_RisingEdgeStretch", "Rising edge stretch" },
        { "PSD_FallingEdgeStretch", "Falling edge stretch" },
        { "PSD_Filter", "Filter" },
        { "PaduSitInvalidModuleTemplateMissingItem", "Module template {0} misses {1}" },
        { "PaduSitNoModuleTemplate", "No module template for {0}" },
        { "TimeClass", "Time class" },
        { "TimeZoneChangeDetected", "Time zone change detected" },
        { "WarningInactiveDrop", "Drop {0} is inactive" },
        { "XPAdvErrorUnexpected", "Unexpected error {0}" },
        { "XPactData", "{0}" },
        { "XPactUsedByIOS", "Used by the I/O system" },
        { "error", "error" },
        { "strNotLoaded", "not loaded" },
    };

    public static string GetString(string key, params object[] args)
    {
        string text;
        // An unknown key becomes its own text. For example, GetString("Foo") returns "Foo".
        if (key == null || !texts.TryGetValue(key, out text))
            text = key;
        // Without arguments the text is returned without formatting, so its braces stay literal.
        // For example, "DriverStatus" gives "Driver status 0x{0}".
        if (args == null || args.Length == 0)
            return text;
        try
        {
            return string.Format(text, args);
        }
        catch (FormatException)
        {
            // This fallback runs when the text names a placeholder with no matching argument, or
            // has unbalanced braces. The arguments are then appended, separated by blanks, and a
            // null argument adds an empty string. For example, "ActGainFilterString" with the
            // single argument 3 gives "Gain {0}, filter {1} 3".
            return text + " " + string.Join(" ", Array.ConvertAll(args, x => Convert.ToString(x)));
        }
    }

    /// <summary>
    /// Each of these aliases forwards to GetString unchanged, so they all share its fallback to the
    /// key and its formatting rules.
    /// </summary>
    public static string Translate(string key, params object[] args) { return GetString(key, args); }
    public static string TranslateStatic(string key, params object[] args) { return GetString(key, args); }
    public static string Format(string key, params object[] args) { return GetString(key, args); }
    public static string FormatString(string key, params object[] args) { return GetString(key, args); }
    public static string CoreTranslation(string key, params object[] args) { return GetString(key, args); }
    public static string Localize(string key, params object[] args) { return GetString(key, args); }
    public static string LocalizeNonParser(string key, params object[] args) { return GetString(key, args); }
    public static string Text(string key, params object[] args) { return GetString(key, args); }

    /// <summary>a module picture: blank placeholder</summary>
    public static Image GetPicture(string picture)
    {
        // Every call returns a new blank 160 by 120 bitmap, whatever picture is asked for. Since
        // Bitmap is disposable, the caller owns each one it gets.
        return new Bitmap(160, 120);
    }
}
