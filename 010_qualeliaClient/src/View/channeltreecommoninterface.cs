/*
 * Defines the channel tree a view can embed: a Flags filter choosing which channel kinds appear, a
 * WinForms control, selection by id in single or multi-select mode, and events carrying the
 * selected or double-clicked id.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace qualelia.Client.View
{
    public delegate void ChannelNodeEventHandler(IChannelTree sender, string id);

    /// <summary>
    /// Each member is a single bit or a combination of bits, so filters combine with |, e.g. Analog
    /// | Camera is 0x81; Default is 0x03 and None is 0.
    /// </summary>
    [Flags]
    public enum ChannelTreeFilter
    {
        Analog = 0x01,
        Digital = 0x02,
        Technostring = 0x04,
        SpecialNodes = 0x08,
        Invalid = 0x10,
        TempDisabled = 0x20,
        Vector = 0x40,
        Camera = 0x80,

        OnlyWriteable = 0x100, //only writeable channels
        Default = Analog | Digital,
        None = 0,
        /// <summary>
        /// Writable, Cameras, VectorChannel and ShowDigital reuse existing bits, so they test
        /// identical to OnlyWriteable, Camera, Vector and Digital.
        /// </summary>
        Writable = OnlyWriteable,
        Cameras = Camera,
        VectorChannel = Vector,
        ShowDigital = Digital,
        Numeric = 0x200,
        NumericOnly = 0x400,
        AnalogInputs = 0x800,
        AnalogInputsAndExpressions = 0x1000,
        DoubleFilter = 0x2000,
        RealTime = 0x4000,
        TextChannel = 0x8000,
        ValueChannel = 0x10000,
        NormalChannels = 0x20000,
        AllClients = 0x40000,
        ShowMeasurement = 0x80000,
        Basic = 0x100000,
        Secondary = 0x200000,
        VoltageCurrent = 0x400000,
        Binary = 0x800000,
        Dynamic = 0x1000000,
        OutputSignal = 0x2000000,
        Source = 0x4000000,
        Measurements = 0x8000000,
    }

    public interface IChannelTree
    {
        Control Control { get; }

        bool AllowDrag { get; set; }
        ChannelTreeFilter Filter { get; set; }
        string SelectedChannel { get; set; }
        event ChannelNodeEventHandler AfterSelect;
        bool MultiSelect { get; set; }
        string[] GetSelectedChannels();
        void SelectChannels(string[] channels);
        event EventHandler AfterSelectionChanged;
        string AddSpecialNode(string text, Image image);

        event ChannelNodeEventHandler DoubleClick;
    }
}
