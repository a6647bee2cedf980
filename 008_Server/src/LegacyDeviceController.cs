/*
 * Does the same configuration readout and shutdown as the other CPN controller, but reads
 * LegacySlotRecord entries and calls the eco variants of the native mode and close functions.
 * ApplyFirmwareBlock fills the pending request list and the sorted slot list under SyncRoot and
 * then refreshes the controller state and logs the layout. SetActive runs its steps in a fixed
 * order: offline request, stopping the open thread, native close, then clearing the slots. Besides
 * restart, UsePnioSetting also makes it skip the offline request.
 */
using System;
using qualelia.IoConfiguration;

/// <summary>
/// CPN controller using the alternate native interface.
/// </summary>
internal partial class LegacyDeviceController : ControllerBase
{
    private const int ModeIdle = 0;
    private const int ModeOnline = 2;

    public LegacyDeviceController(int controllerNr)
        : base(controllerNr)
    {
    }

    internal override unsafe void ApplyFirmwareBlock(void* pCfg)
    {
        using (new LockScope(SyncRoot))
        {
            Info.Slots.Clear();
            PendingRequests.Clear();
            // A non-zero status returns right after the clear, so the slot and pending lists stay
            // empty.
            uint ret = ((FB2_GLOBAL_KBS*)pCfg)->status;
            if (ret != 0)
            {
                CpLog.FormatStatus("Reading configuration", CpIndex, ret);
                return;
            }

            PendingEntry prevNqe = null;
            // The record count uses the size of LegacySlotRecord, so the stride in the walk below
            // matches the record layout read here.
            int fbCount = (int)(((FB2_GLOBAL_KBS*)pCfg)->size / (uint)sizeof(LegacySlotRecord));

            LegacySlotRecord* pFbInfo = (LegacySlotRecord*)((FB2_GLOBAL_KBS*)pCfg)->fb_set;

            for (int i = fbCount; i > 0; --i)
            {
                if (pFbInfo->FBNRIP == 0)
                {
                    bool merged = false;
                    // Merging needs both conditions. Example: an entry with Primary 40 and
                    // Secondary 60, then a record with NQADDR 60 and AUSGDRIP 250: 250 - 40 = 210
                    // is within 255, so Secondary becomes 250.
                    if (prevNqe != null && pFbInfo->NQADDR == prevNqe.Secondary)
                    {
                        int outAddr = pFbInfo->AUSGDRIP;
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

                // Slots are built separately from the merge step, so a record can both add to a
                // pending entry and become a slot.
                if (pFbInfo->FBLAENGE != 0)
                {
                    var slotInfo = new qualelia.IoConfiguration.CPNCtrlSlot();
                    slotInfo.Input = (pFbInfo->SELECT == 0);
                    slotInfo.LogicalAddress = pFbInfo->FBNR;
                    slotInfo.Length = pFbInfo->FBLAENGE;
                    slotInfo.Offset = pFbInfo->EINGDRIP;
                    slotInfo.Irt = (pFbInfo->FBNRIP == 1);
                    slotInfo.Dx = (pFbInfo->STATION == 1);
                    slotInfo.Api = pFbInfo->APINUM;
                    slotInfo.Reduc = pFbInfo->REDUZALG;
                    slotInfo.Phase = pFbInfo->PHASE;
                    slotInfo.CycleTime = pFbInfo->ABGRTE;
                    slotInfo.Station = pFbInfo->PNNR;
                    slotInfo.Slot = pFbInfo->DAPNR;
                    slotInfo.Subslot = pFbInfo->UDAPNR;
                    slotInfo.Good = false;
                    slotInfo.Value = new byte[slotInfo.Length];
                    Info.Slots.Add(slotInfo);
                }
                ++pFbInfo;
            }
            // Sorting after the loop makes the slot order independent of the record order in the
            // block.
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
        // With either condition, Mode is forced to idle and the offline request below is not sent.
        if (restart || UsePnioSetting())
        {
            Mode = ModeIdle;
        }

        if (Mode == ModeOnline)
        {
            ModeChanged.Reset();
            uint ret = NativeMethods.ibase_eco_set_opmode(Epoch, LegacyCloseMode.Offline);
            if (ret != 0)
            {
                CpLog.FormatStatus("Setting controller to OFFLINE mode", CpIndex, ret);
                // On a failed request Mode is set to idle directly, because no mode change is
                // waited for.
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
            // Reached only when OpenGate was not set at a zero-timeout check; the close raises
            // IsStarting and StopSignal, waits up to 30000 ms for the gate, and then goes on
            // whether or not it was set.
            CpLog.Info("Stopping controller open thread");
            IsStarting = true;
            StopSignal.Set();
            OpenGate.WaitOne(30000, false);
        }

        uint handle = Epoch;
        if (handle != 0)
        {
            Epoch = 0;
            // Epoch is cleared before the close, so a repeated call skips the native close.
            SetSlotState(handle, restart);
        }

        using (new LockScope(SyncRoot))
        {
            // The clearing of status, slots and Tag happens even when the native calls failed.
            Info.Status = ResourceText.GetString("Offline");
            Info.Slots.Clear();
            Tag = "";
            CpLog.Info("Finished close of controller {0}", CpIndex);
        }
    }

    protected override void SetSlotState(uint handle, bool restart)
    {
        uint ret = NativeMethods.ibase_eco_close(handle, restart);
        if (ret != 0)
        {
            CpLog.FormatStatus("Closing controller", CpIndex, ret);
        }
    }
}
