/*
 * Turns numeric HPCi error codes into localized text: 0 is "OK", codes from 100000 up report an
 * unexpected error, and any other code looks up its own resource.
 */
using System;

using qualelia.Utility;

[Serializable]
public class HPCiErrorModule : HPCiModule
{
    public HPCiErrorModule(IoConfig pSL)
        : base(pSL, DeviceType.HPCiRequest)
    {
    }

    public override void Initialize()
    {
        // nothing to do
    }

    public static string GetErrorText(int error)
    {
        if (error == 0)
            return "OK";
        else if (error >= 100000)
            return Localizer.FormatString("HPCiErrorUnexpected", (error - 100000).ToString());
        return Localizer.GetString("HPCiError" + error.ToString());
    }
}
