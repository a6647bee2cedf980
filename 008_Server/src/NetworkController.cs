/*
 * Coordinates one shared network controller that owns the lists of controllers and devices and the
 * link to the native driver. Apply configures the driver from an apply context, handles each
 * nonzero interrupt entry, opens the controllers and restarts the devices; Shutdown undoes this in
 * reverse order before it releases the driver. SetContinueMode stores a requested mode and
 * releases a thread waiting on start_lock_, and ProfinetInfoProvider forwards its Close call to
 * it. CorrectPciInterruptLevels checks the configured PCI interrupt board against the IRQ levels
 * of the CP1616 boards, then rewrites or reports the configuration.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using qualelia;
using InterfaceEntry = InterfaceNode;
using PciInterfaceEntry = BusDevice;

partial class NetworkController
{
    /// <summary>
    /// Returns the single instance built by the static initializer; the constructor is private.
    /// </summary>
    public static NetworkController Instance
    {
        get
        {
            return instance;
        }
    }

    public unsafe void Apply(ApplyContext param_event)
    {
        // A null or invalid context leaves the driver, the controllers and the devices untouched.
        if (param_event != null && param_event.IsValid())
        {
            NativeMethods.ConfigureDriver(param_event.GetBaseAddress(), param_event.GetSize());

            {
                int i;
                PciConfigBlock intvect;

                intvect = param_event.GetPciConfig();

                // Walks the four interrupt entries of the PCI configuration; if entry 2 is nonzero
                // it calls HandleInterrupt(2), and zero entries are skipped.
                for (i = 0; i < 4; ++i)
                {
                    if (intvect.Interrupts[i] != 0)
                        this.HandleInterrupt(i);

                }
            }

            {
                // All controllers are opened before any device is restarted.
                foreach (ControllerBase pro in this.controllers)
                    pro.Open();

                foreach (DeviceBase pro in this.devices)
                    pro.Restart();
            }
        }
    }

    public void Shutdown()
    {
        {
            // Devices are closed before their controllers are shut down, the reverse of Apply, and
            // the driver is released last.
            foreach (DeviceBase pro in this.devices)
                pro.Close();

            foreach (ControllerBase pro in this.controllers)
                pro.Shutdown();
        }

        NativeMethods.ReleaseDriver();
    }

    public List<DeviceBase> Devices
    {

        get
        {
            return devices;
        }
    }

    public List<ControllerBase> Controllers
    {
        get
        {
            return controllers;
        }
    }

    /// <summary>
    /// Maps 0, 1 and 2 to OFFLINE, CLEAR and OPERATE; any other value, such as 3 or -1, gives "??".
    /// </summary>
    public static string GetStateName(int param_sync)
    {
        switch (param_sync)
        {
            case 0:

                return "OFFLINE";

            case 1:

                return "CLEAR";

            case 2:

                return "OPERATE";
        }
        return "??";
    }

    public void DispatchEvent(IoConfig param_map, ChannelList param_crib, IMessageSink param_altimeter)
    {
        List<ControllerBase> _all = this.FindControllers(param_map, true, false);

        {
            foreach( ControllerBase _pro in _all )
                _pro.DispatchEvent(param_map, param_crib, param_altimeter);
        }
    }

    public void SetContinueMode(ContinueModeEnum param_mode)
    {
        // The enum is converted by its numeric value. Setting the AutoResetEvent releases one
        // waiting thread, or stays signaled until a thread waits.
        requested_mode_ = (ConnectionResult)param_mode;
        start_lock_.Set();
    }

    public int Duration
    {
        get
        {
            DateTime _time = start_sample_.Timestamp;

            TimeSpan _difference = finish_time_ - _time;
            // Whole seconds from the start sample's timestamp to finish_time_, truncated and
            // floored at zero: a gap of 5.7 s gives 5, and a finish before the start gives 0.
            return System.Math.Max(0, (int)_difference.TotalSeconds);
        }
    }

    /// <summary>
    /// Every path returns true; the method acts only through the configuration keys it rewrites and
    /// the messages it adds.
    /// </summary>
    public bool CorrectPciInterruptLevels(IMessageSink param_context, IoConfig param_param)
    {
        if (PdaServer.Instance.ApplyContext != null && PdaServer.Instance.ApplyContext.IsLoaded())
        {
            int _bus_nr = param_param.FindDriverKey("PCIInterruptBusNr").value;
            int _slot_nr = param_param.FindDriverKey("PCIInterruptSlotNr").value;

            // Only interface type 5 with a configured bus or slot is checked; bus 0 and slot 0
            // together skip everything.
            if (param_param.FindDriverKey("Int_InterfaceType").value == 5 && (_bus_nr != 0 || _slot_nr != 0))
            {
                List<BoardInterrupt> _pci_boards = new List<BoardInterrupt>();
                List<BoardInterrupt> _cp1616_boards = new List<BoardInterrupt>();
                BoardInterrupt _interrupt_board = null;

                foreach (InterfaceEntry _entry in param_param.Interfaces)
                {
                    PciInterfaceEntry _pci_entry = _entry as PciInterfaceEntry;
                    if (_pci_entry != null)
                    {
                        BoardInterrupt _pci_board = new BoardInterrupt(_entry, PdaServer.Instance.ApplyContext.GetPciInfo(_entry.GetChannelInfo()));
                        _pci_boards.Add(_pci_board);

                        // The PCI board at the configured bus and slot becomes the interrupt
                        // board; if several match, the last one wins.
                        if (_pci_entry.BusNr == _bus_nr && _pci_entry.SlotNr == _slot_nr)
                            _interrupt_board = _pci_board;
                    }
                    else if (_entry.GetBoardType() == ResultCode.Cp1616)
                    {
                        _cp1616_boards.Add(new BoardInterrupt(_entry, PdaServer.Instance.ApplyContext.GetPciInfo(_entry.GetChannelInfo())));
                    }
                }

                if (_interrupt_board != null && _cp1616_boards.Count != 0)
                {
                    _pci_boards.Sort();
                    _cp1616_boards.Sort();

                    // After sorting, the IRQ level of the last CP1616 entry is the reference. For
                    // example, CP1616 levels 5 and 9 give 9, and an interrupt board at level 7
                    // then returns at once with no change.
                    int _highest_level = _cp1616_boards[_cp1616_boards.Count - 1].PciDetails.IrqLevel;

                    if (_highest_level > _interrupt_board.PciDetails.IrqLevel)
                    {
                        return true;
                    }

                    BoardInterrupt _replacement = null;

                    // Picks the first PCI board, in sorted order, whose level is below the
                    // reference. With reference 9, a board at level 3 qualifies but one at 9 or 11
                    // does not. The interrupt board itself never qualifies here, because its level
                    // is at least the reference.
                    foreach (BoardInterrupt _candidate in _pci_boards)
                    {
                        if (_candidate.PciDetails.IrqLevel >= _highest_level)
                            continue;

                        _replacement = _candidate;
                        break;
                    }

                    object[] _param_list;

                    using (ProgressScope _error_scope = new ProgressScope(param_context, true, ResourceText.GetString("CP1616IrqLevelError"), 53))
                    {
                        if (_replacement != null)
                        {
                            // The configured interrupt bus and slot move to the replacement board,
                            // and an error message names both boards and their levels.
                            param_param.FindDriverKey("PCIInterruptBusNr").value = _replacement.PciDetails.BusNr;
                            param_param.FindDriverKey("PCIInterruptSlotNr").value = _replacement.PciDetails.SlotNr;
                            param_param.FindDriverKey("Int_InterfaceType").value = 5;

                            _param_list = new object[4];
                            _param_list[0] = _interrupt_board.Driver.Name;
                            _param_list[1] = _interrupt_board.PciDetails.IrqLevel;
                            _param_list[2] = _replacement.Driver.Name;
                            _param_list[3] = _replacement.PciDetails.IrqLevel;

                            param_context.AddMessage(qualeliaMessageType.Error, ResourceText.GetFormatted("CP1616IrqLevelCorrection", _param_list));

                            return true;
                        }

                        using (ProgressScope _swap_scope = new ProgressScope(param_context, true, ResourceText.GetString("CP1616IrqLevelSwapBoards"), 54))
                        {
                            // With no replacement, the two lists are merged and sorted so that
                            // every PCI and CP1616 board is reported as a warning with its level,
                            // bus and slot.
                            _cp1616_boards.AddRange(_pci_boards);
                            _cp1616_boards.Sort();

                            foreach (BoardInterrupt _board in _cp1616_boards)
                            {
                                _param_list = new object[4];
                                _param_list[0] = _board.Driver.Name;
                                _param_list[1] = _board.PciDetails.IrqLevel;
                                _param_list[2] = _board.PciDetails.BusNr;
                                _param_list[3] = _board.PciDetails.SlotNr;
                                param_context.AddMessage(qualeliaMessageType.Warning, ResourceText.GetFormatted("CP1616IrqLevelBoard", _param_list));
                            }
                        }
                    }
                    return true;
                }
                return true;
            }
            return true;
        }
        return true;
    }

    public bool DumpToLog(int param_fig)
    {
        // Writes the dump for param_fig to log\cp1616dump.txt under the application path and
        // returns the result of WriteTo.
        string _local_filename = AppPaths.GetFullPath(@"log\cp1616dump.txt");

        ProjectKey _local_dumper = new ProjectKey(param_fig);
        return _local_dumper.WriteTo(_local_filename);
    }

    private NetworkController()
    {
        this.devices = new List<DeviceBase>();
        this.controllers = new List<ControllerBase>();
        this.start_lock_ = new AutoResetEvent(false);

        start_sample_ = new TimestampedSample();
    }

    private static NetworkController instance = new NetworkController();

    private List<DeviceBase> devices;
    private List<ControllerBase> controllers;
    private DateTime finish_time_;
    private TimestampedSample start_sample_;
    private ConnectionResult requested_mode_;
    private AutoResetEvent start_lock_;
}

internal partial class ProfinetInfoProvider : MarshalByRefObject, IProfinetInfoProvider
{
    private NetworkController analyzer;
    private List<ControllerBase> controllers;

    public ProfinetInfoProvider(NetworkController param_analyzer, List<ControllerBase> param_controllers)
    {
        this.analyzer = param_analyzer;

        this.controllers = param_controllers;
    }

    /// <summary>
    /// Forwards to the controller, which stores the mode and signals start_lock_.
    /// </summary>
    public virtual void Close(ContinueModeEnum continueMode)
    {
        this.analyzer.SetContinueMode(continueMode);
    }
}
