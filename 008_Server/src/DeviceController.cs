/*
 * Reads a card's configuration block into the controller's slot list and its pending request
 * ranges, and takes the controller offline and closes its native handle. ApplyFirmwareBlock
 * rebuilds both lists entirely under SyncRoot, so code holding that lock never sees a half-built
 * list. SetActive first asks for offline mode, then stops a running open thread, then closes the
 * handle through SetSlotState, and clears the slots last.
 */
using System;
using qualelia.IoConfiguration;

/// <summary>
/// CPN controller.
/// </summary>
internal partial class DeviceController : ControllerBase
{
    private const int ModeIdle = 0;
    private const int ModeOnline = 2;

    public DeviceController(int controllerNr)
        : base(controllerNr)
    { }

    internal override unsafe void ApplyFirmwareBlock(void* pCfg)
    {
        using (new LockScope(SyncRoot))
        {
            // Both lists are cleared before the status check, so a block with a non-zero status
            // leaves no slots and no pending entries.
            Info.Slots.Clear();
            PendingRequests.Clear();
            uint ret = ((FB2_GLOBAL_KBS*)pCfg)->status;
            if (ret != 0)
            {
                CpLog.FormatStatus("Reading configuration", CpIndex, ret);
                return;
            }

            PendingEntry prevNqe = null;
            // Integer division: a trailing partial record is not read, and a size of 0 gives no
            // loop passes.
            int fbCount = (int)(((FB2_GLOBAL_KBS*)pCfg)->size / (uint)sizeof(SlotRecord));

            SlotRecord* pFbInfo = (SlotRecord*)((FB2_GLOBAL_KBS*)pCfg)->fb_set;

            for (int i = fbCount; i > 0; --i)
            {
                if (pFbInfo->FBNRIP == 0)
                {
                    bool merged = false;
                    // A record is folded into the previous entry when its NQADDR equals that
                    // entry's Secondary and its AUSGDRIP lies 0 to 255 above that entry's Primary.
                    if (prevNqe != null && pFbInfo->NQADDR == prevNqe.Secondary)
                    {
                        int outAddr = pFbInfo->AUSGDRIP;
                        // The unsigned cast turns a negative difference into a large value, so one
                        // test checks both bounds. Example: Primary 100 and AUSGDRIP 300 give 200
                        // and merge; AUSGDRIP 90 gives 4294967286 and starts a new entry.
                        if ((uint)(outAddr - prevNqe.Primary) <= 255u)
                        {
                            prevNqe.Secondary = outAddr;
                            merged = true;
                        }
                    }

                    if (!merged)
                    {
                        prevNqe = new PendingEntry(pFbInfo->NQADDR, pFbInfo->AUSGDRIP);
                        PendingRequests.Add(prevNqe);
                    }
                }

                // Only records with a non-zero length become slots; each gets a zero-filled value
                // buffer of that length and starts with Good false.
                if (pFbInfo->FBLAENGE != 0)
                {
                    var slotInfo = new qualelia.IoConfiguration.CPNCtrlSlot();
                    slotInfo.Input = (pFbInfo->SELECT == 0);
                    slotInfo.LogicalAddress = (uint)pFbInfo->FBNR;
                    slotInfo.Length = (uint)pFbInfo->FBLAENGE;
                    slotInfo.Offset = (uint)pFbInfo->EINGDRIP;
                    slotInfo.Irt = (pFbInfo->FBNRIP == 1);
                    slotInfo.Dx = (pFbInfo->STATION == 1);
                    slotInfo.Api = (uint)pFbInfo->APINUM;
                    slotInfo.Reduc = (uint)pFbInfo->REDUZALG;
                    slotInfo.Phase = (uint)pFbInfo->PHASE;
                    slotInfo.CycleTime = (uint)pFbInfo->ABGRTE;
                    slotInfo.Station = (uint)pFbInfo->PNNR;
                    slotInfo.Slot = (uint)pFbInfo->DAPNR;
                    slotInfo.Subslot = (uint)pFbInfo->UDAPNR;
                    slotInfo.Good = false;
                    slotInfo.Value = new byte[slotInfo.Length];
                    Info.Slots.Add(slotInfo);
                }
                ++pFbInfo;
            }
            Info.Slots.Sort();

            SetControllerState();

            CpLog.Info("Readout of configuration" +
                Environment.NewLine + Info.FormatSlotTable());

            LogAdjustedSignalNames();
        }
    }

    protected override void SetActive(bool restart)
    {
        CpLog.Info("Close called for controller {0}", CpIndex);
        if (restart)
        {
            // On restart the offline request is skipped.
            Mode = ModeIdle;
        }

        if (Mode == ModeOnline)
        {
            // The event is reset before the request, so only a signal raised after it ends the
            // 2000 ms wait; a timeout is only logged and closing goes on.
            ModeChanged.Reset();
            uint ret = NativeMethods.ibase_set_opmode(Epoch, CloseMode.Offline);
            if (ret != 0)
            {
                CpLog.FormatStatus("Setting controller to OFFLINE mode", CpIndex, ret);
                Mode = ModeIdle;
            }
            else
            {
                ModeChanged.WaitOne(2000, false);
                if (Mode != ModeIdle)
                {
                    CpLog.Error("Timeout setting controller {0} to OFFLINE mode", CpIndex);
                }
            }
        }

        // prevent new readout thread to increase reference counter
        if (!OpenGate.WaitOne(0, false))
        {
            CpLog.Info("Stopping controller open thread");
            IsStarting = true;
            StopSignal.Set();
            OpenGate.WaitOne(30000, false);
        }

        uint handle = Epoch;
        // Epoch is read and set to 0 before the native close, so a later call finds 0 and does not
        // close the same handle again.
        if (handle != 0)
        {
            Epoch = 0;
            SetSlotState(handle, restart);
        }

        using (new LockScope(SyncRoot))
        {
            Info.Status = ResourceText.GetString("Offline");
            Info.Slots.Clear();
            Tag = "";
            CpLog.Info("Finished close of controller {0}", CpIndex);
        }
    }

    protected override void SetSlotState(uint handle, bool restart)
    {
        // A non-zero result is only logged, so SetActive still goes on to set the status to
        // offline.
        uint ret = NativeMethods.ibase_close(handle, restart);
        if (ret != 0)
        {
            CpLog.FormatStatus("Closing controller", CpIndex, ret);
        }
    }
}
