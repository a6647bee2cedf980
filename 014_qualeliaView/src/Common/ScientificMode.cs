/*
 * Defines the three ScientificMode values: Auto, Always and Never.
 */
using System.Windows.Forms;
using qualelia.Client.Win32;

#pragma warning disable 108

namespace qualelia.View.Common
{
    public enum ScientificMode { Auto = 0, Always = 1, Never = 2 }
}
