/*
 * Tracks the modules one device should have against the modules a session reports, and reacts to
 * callbacks on the device's connection. StartSession fills requiredModules with defaults under
 * syncLock and calls readModuleInformation. OnSessionEstablished later replaces that list with the
 * modules parsed from a native session block, compares it with pluggedModules and sets
 * sessionEstablishedEvent; OnApplicationReady waits on that event for up to 10 seconds. Restart
 * and OnGoneOffline stop, reinitialize or reset the card depending on the state, and Close stops
 * the session and releases the handle. ModuleSlot is the record held in both lists, matched by
 * position.
 */
using System;
using System.Collections.Generic;
using System.Text;

    class ModuleSlot
    {
        public int Slot;
        public int Subslot;
        public int ModuleId;
        public int SubModuleId;
        public int InputSize;
        public int OutputSize;
        /// <summary>
        /// Sizes are filled from the session block in OnSessionEstablished.
        /// </summary>
        public bool IsIrt;
        public ModuleSlot(int slot, int subslot, int modid, int subid, int datasizein, int datasizeout)
        {
            Slot = slot;
            Subslot = subslot;
            ModuleId = modid;
            SubModuleId = subid;
            InputSize = datasizein;
            OutputSize = datasizeout;
            IsIrt = false;
        }
        /// <summary>
        /// Default entry with module and submodule id 1 and both sizes left at 0; StartSession
        /// overrides ModuleId where it needs to.
        /// </summary>
        public ModuleSlot(int slot, int subslot)
        {
            Slot = slot;
            Subslot = subslot;
            ModuleId = 1;
            SubModuleId = 1;
            IsIrt = false;
        }

        /// <summary>
        /// Compares position, ids and the IRT flag only. InputSize and OutputSize are not compared,
        /// which lets OnSessionEstablished copy sizes onto matching entries. pd must not be null.
        /// </summary>
        public bool DiffersFrom(ModuleSlot pd)
        {
            if (Slot != pd.Slot || Subslot != pd.Subslot || ModuleId != pd.ModuleId || SubModuleId != pd.SubModuleId || IsIrt != pd.IsIrt)
                return true;

            return false;
        }
    }

    partial class DeviceBase
    {
        protected int cp1616Id;
        protected int deviceId;
        protected int deviceIndex;
        protected bool isExtended;
        /// <summary>
        /// 0xFFFFFFFF marks that no handle is open; CloseHandle checks for it and restores it.
        /// </summary>
        protected uint deviceHandle;
        protected ushort arNumber;
        protected ushort sessionKey;
        /// <summary>
        /// Restart treats ExportFormat.Excel differently from every other value; the state is set
        /// back to None when StartSession fails.
        /// </summary>
        protected ExportFormat state;
        protected object syncLock;
        protected System.Threading.ManualResetEvent appReadyEvent;
        protected System.Threading.ManualResetEvent stoppedEvent;
        protected System.Threading.ManualResetEvent outputsResetEvent;
        protected System.Threading.ManualResetEvent sessionEstablishedEvent;
        protected bool modulesChanged;
        /// <summary>
        /// When true, OnGoneOffline only logs and does not call Restart.
        /// </summary>
        protected bool suppressReconnect;
        /// <summary>
        /// ResetOutputs acts only while this is true and then clears it, so each pending request
        /// causes one reset.
        /// </summary>
        protected bool isOutputPending;
        protected List<ModuleSlot> pluggedModules;
        /// <summary>
        /// StartSession fills this with defaults and OnSessionEstablished replaces it;
        /// pluggedModules is compared against it element by element, in order.
        /// </summary>
        protected List<ModuleSlot> requiredModules;

        public DeviceBase(int slotNumber, int cpdevNumber, int devNumber, bool needsTimeBase)
        {
            this.cp1616Id = slotNumber;
            this.deviceId = cpdevNumber;
            this.deviceIndex = devNumber;
            this.isExtended = needsTimeBase;
            this.pluggedModules = new List<ModuleSlot>();
            this.requiredModules = new List<ModuleSlot>();
            this.deviceHandle = 0xFFFFFFFF;
            this.state = ExportFormat.None;
            this.syncLock = new object();
            this.appReadyEvent = new System.Threading.ManualResetEvent(false);
            this.stoppedEvent = new System.Threading.ManualResetEvent(false);
            this.outputsResetEvent = new System.Threading.ManualResetEvent(false);
            this.sessionEstablishedEvent = new System.Threading.ManualResetEvent(false);
        }

        public int SlotNumber
        {
            get { return cp1616Id; }
        }

        public int CpDeviceNumber
        {
            get { return deviceId; }
        }

        public int DeviceNumber
        {
            get { return deviceIndex; }
        }

        public bool NeedsTimeBase
        {
            get { return isExtended; }
        }

        public uint DeviceHandle
        {
            get { return deviceHandle; }
        }

        public ExportFormat State
        {
            get { return this.state; }
            set { this.state = value; }
        }

        public List<ModuleSlot> Devices
        {
            // Returns the live list, not a copy, so callers see the size updates that
            // OnSessionEstablished writes.
            get { return this.pluggedModules; }
        }

        public void Restart()
        {
            // In Excel state, Initialize is tried first. A result of 781 returns with nothing else
            // done, any other nonzero result resets the card and returns, and 0 goes on to
            // StartSession. In every other state, the running session is stopped before a new one
            // is started.
            if (state == ExportFormat.Excel)
            {
                uint ret = this.Initialize();
                if (ret == 781)
                {
                    return;
                }
                if (ret != 0)
                {
                    CpLog.Info("Resetting CP1616 {0}", cp1616Id);
                    Module1.ResetCard(cp1616Id);
                    return;
                }
            }
            else
            {
                this.StopSession();
            }

            // A failed start closes the handle and drops the state to None, so the next Restart
            // takes the non-Excel path.
            if (this.StartSession() != 0)
            {
                this.CloseHandle();
                state = ExportFormat.None;
            }
        }

        public void Close()
        {
            CpLog.Info("Close called for device {0}", this.deviceId);
            // Stops the session before closing, so the session is ended while the handle is still
            // open.
            this.StopSession();
            this.CloseHandle();
        }

        public void OnDeviceStopped()
        {
            CpLog.Info("Received device stopped for device {0}", this.deviceId);
            this.stoppedEvent.Set();
        }

        public unsafe bool OnSessionEstablished(ushort arNumber, ushort sessionKey, void* pSessionInfo)
        {
            CpLog.Info("Session established for device {0} (ArNumber={1} SessionKey={2})", this.deviceId, arNumber, sessionKey);
            // Stored before taking the lock so OnApplicationReady can compare them; each new
            // session overwrites them.
            this.arNumber = arNumber;
            this.sessionKey = sessionKey;
            using (LockScope en = new LockScope(this.syncLock))
            {
                // Discards the defaults from StartSession and replaces them with what the session
                // reports.
                requiredModules.Clear();

                byte* info = (byte*)pSessionInfo;
                // Layout as read here: a count at offset 16 and a 32-bit pointer at offset 20 to
                // entries of 24 bytes. Each entry holds a submodule count at 8, a module id at 16,
                // and a 32-bit pointer at 20 to submodule records of 72 bytes.
                uint api_count = *(uint*)(info + 16);
                byte* api_list = (byte*)*(uint*)(info + 20);
                for (uint list_index = 0; list_index < api_count; ++list_index)
                {
                    byte* api = api_list + list_index * 24;
                    uint submod_count = *(uint*)(api + 8);
                    byte* submod_list = (byte*)*(uint*)(api + 20);
                    for (uint submod_index = 0; submod_index < submod_count; ++submod_index)
                    {
                        byte* submod = submod_list + submod_index * 72;
                        uint slot = *(uint*)submod;
                        int subslot = *(int*)(submod + 4);
                        // Slot 0 is kept only with subslot 1, so slot 0 subslot 2 is skipped while
                        // slot 3 subslot 2 is kept.
                        if ((slot != 0) || subslot == 1)
                        {
                            // The input size comes from offset 28 and the output size from offset
                            // 16 of the submodule record. The module id comes from the enclosing
                            // entry, so all submodules of one entry share it.
                            ModuleSlot ele = new ModuleSlot((int)slot,
                                                    subslot,
                                                    *(int*)(api + 16),
                                                    *(int*)(submod + 12),
                                                    *(int*)(submod + 28),
                                                    *(int*)(submod + 16));
                            requiredModules.Add(ele);
                        }
                    }
                }

                bool bChanged = false;
                // Lists are compared by position: a different count, or any pair differing in
                // slot, subslot, ids or IRT flag, marks a change. Sizes are copied pair by pair
                // until the first difference, so after a mismatch at index 2 only indices 0 and 1
                // carry the new sizes.
                if (this.requiredModules.Count != this.pluggedModules.Count)
                {
                    bChanged = true;
                }
                else
                {
                    for (int i = 0; i < this.pluggedModules.Count; i++)
                    {
                        if (this.pluggedModules[i].DiffersFrom(this.requiredModules[i]))
                        {
                            bChanged = true;
                            break;
                        }
                        else
                        {
                            this.pluggedModules[i].InputSize = this.requiredModules[i].InputSize;
                            this.pluggedModules[i].OutputSize = this.requiredModules[i].OutputSize;
                        }
                    }
                }
                modulesChanged = bChanged;
                if (modulesChanged)
                {
                    CpLog.Info("Incorrect modules detected for device {0} --> reconnecting with correct modules" +
                            "\r\nPlugged modules:\r\n***************\r\n{1}" +
                            "\r\nRequired modules:\r\n***************\r\n{2}", this.deviceId, FormatModules(this.pluggedModules), FormatModules(this.requiredModules));
                }
                else
                {
                    CpLog.Info("All modules are correct for device {0}\r\n{1}", this.deviceId, FormatModules(this.pluggedModules));
                }
                // When isExtended is true, a mismatch is still logged, but the method returns
                // false.
                if (isExtended)
                {
                    modulesChanged = false;
                }
                // Set before returning, which releases OnApplicationReady if it is waiting.
                this.sessionEstablishedEvent.Set();
                return modulesChanged;
            }
        }

        public void OnApplicationReady(ushort arNumber, ushort sessionKey)
        {
            System.TimeSpan timeOut = System.TimeSpan.FromSeconds(10);
            // Waits at most 10 seconds. After a timeout it carries on, and the key check below
            // decides which message is logged; appReadyEvent is set in both cases.
            sessionEstablishedEvent.WaitOne(timeOut, true);
            if (this.arNumber == arNumber && this.sessionKey == sessionKey)
            {
                CpLog.Info("Application ready received for device {0} (ArNumber={1} SessionKey={2})", this.deviceId, arNumber, sessionKey);
            }
            else
            {
                CpLog.Error("Application ready received before session was established (device={0}, ArNumber={1}, SessionKey={2}", this.deviceId, arNumber, sessionKey);
            }
            this.appReadyEvent.Set();
        }

        public unsafe void OnDataRead(int slot, int subslot, int data_length, byte* data)
        {
            // The pointer is cast to int only to print its address as eight hex digits; the data
            // itself is not read.
            int nData = (int)data;
            int devno = this.deviceId;
            CpLog.Info("Device {0}: Read for Slot {1} Subslot {2}. Buffer= 0x{3}  Length= {4}",
                   devno, slot, subslot, nData.ToString("X8"), data_length);
        }

        public void OnGoneOffline(int reason)
        {
            CpLog.Info("Device {0}: Gone offline with reason {1}", this.deviceId, reason);
            if (!suppressReconnect)
            {
                CpLog.Info("Device {0}: Trying to connect again", this.deviceId);
                this.Restart();
            }
        }

        public unsafe void ResetOutputs()
        {
            if (this.isOutputPending)
            {
                // Input and output state are both cleared at index 0 before the flag is cleared
                // and outputsResetEvent is set.
                Module1.SetInputState(this.deviceHandle, 0, LocalIoState.Clear);
                Module1.SetOutputState(this.deviceHandle, 0, LocalIoState.Clear);
                this.isOutputPending = false;
                outputsResetEvent.Set();
            }
        }

        /// <summary>
        /// Linear search that returns the first entry with a matching slot and subslot, or null if
        /// there is none.
        /// </summary>
        protected ModuleSlot FindModule(int slot, int subslot, List<ModuleSlot> list)
        {
            foreach (ModuleSlot dev in list)
            {
                if (dev.Slot == slot && dev.Subslot == subslot)
                {
                    return dev;
                }
            }

            return null;

        }

        protected uint CloseHandle()
        {
            uint ret;
            if (deviceHandle != 0xFFFFFFFF)
            {
                ret = Module1.CloseDevice(deviceHandle);
                // Reset to 0xFFFFFFFF even when CloseDevice fails, so a second call returns 0
                // without calling CloseDevice again.
                deviceHandle = 0xFFFFFFFF;
                if (ret != 0)
                {
                    CpLog.Error("Closing device {0} failed with error {1}", deviceId, ret);
                }
            }
            else
            {
                ret = 0;
            }
            return ret;
        }

        protected uint StartSession()
        {
            uint ret = 0;
            using (LockScope en = new LockScope(this.syncLock))
            {
                requiredModules.Clear();
                // Defaults are 9 entries for slots 0 to 8, or 17 entries for slots 0 to 16 when
                // isExtended is true, each with subslot 1 and ids 1.
                int maxModules = isExtended ? 17 : 9;
                for (int i = 0; i < maxModules; ++i)
                {
                        requiredModules.Add(new ModuleSlot(i, 1));
                }

                int sync;
                if (isExtended == false)
                    sync = 1;
                else
                    sync = 3;
                // Slot 0 gets module id 1, or 3 when isExtended is true.
                requiredModules[0].ModuleId = sync;

                if (isExtended)
                {
                    requiredModules[1].ModuleId = 0x42;
                    requiredModules[2].ModuleId = 0x46;
                    requiredModules[3].ModuleId = 0x48;
                    // When isExtended is true, 17 entries minus RemoveRange(4, 13) leaves slots 0
                    // to 3, with module ids 3, 0x42, 0x46 and 0x48.
                    requiredModules.RemoveRange(4, requiredModules.Count - 4);
                }

                // Timeout.Infinite is -1, so this passes a TimeSpan of -1 millisecond as the read
                // timeout.
                TimeSpan readTimeout = TimeSpan.FromMilliseconds(System.Threading.Timeout.Infinite);
                ret = this.readModuleInformation(readTimeout);
            }
            return ret;
        }

        protected string FormatModules(List<ModuleSlot> modules)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Slot  Subslot  ModId  SubId  InputSize  OutputSize  IRT\r\n");
            foreach (ModuleSlot m in modules)
            {
                // Left-aligned columns with widths 6, 9, 7, 7, 11, 12 and 3, lining up with the
                // header; the IRT flag prints as 1 or 0.
                sb.AppendFormat("{0,-6}{1, -9}{2, -7}{3, -7}{4, -11}{5, -12}{6, -3}\r\n",
                                 m.Slot, m.Subslot, m.ModuleId, m.SubModuleId, m.InputSize, m.OutputSize, m.IsIrt ? "1" : "0");
            }
            sb.AppendLine();
            return sb.ToString();
        }
    }
