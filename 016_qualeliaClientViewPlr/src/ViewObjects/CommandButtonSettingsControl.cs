/*
 * Declares the kinds of command button and a contract for loading and saving a
 * CommandButtonSettings object and exposing the editing control.
 */
using System.Windows.Forms;

namespace qualelia.Client.View.Plr.ViewObjects
{
    internal enum CommandButtonType
    {
        Close,
        SwitchLayout,
        CmdLine,
        ActivateApp,
        Print,
        PulseDigChannel
    }

    interface ICommandButtonSettingsControl
    { 
        void LoadSettings(CommandButtonSettings settings);
        void SaveSettings(CommandButtonSettings settings);

        Control SettingsControl { get; } 
    }

}
