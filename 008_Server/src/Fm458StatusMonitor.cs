/*
 * Keeps a worker thread for FM458 status bits, with its cancel flag and pause_ event, plus a list
 * of status entries that each carry a status word, an index and an enabled flag. Stop ends the
 * thread by setting the flag, waking it and joining it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using qualelia.Logging;

// maak een thread die de status van de FM458 Statusbits uitleest

partial class Fm458StatusMonitor
{
    private List<Fm458StatusMonitor.StatusEntry> bits_;
    private Thread thread_ = null;
    private AutoResetEvent pause_;
    private bool thread_cancelled_ = false;

    public Fm458StatusMonitor()
    {
    }

    private partial class StatusEntry
    {
        public uint statusWord;
        public int index;
        public bool enabled;

        /// <summary>
        /// Status entries and mode entries are told apart by the module type of the entry's signal,
        /// in either the in or the out direction.
        /// </summary>
        public bool IsStatusModule
        {
            get
            {
                return signal.GetModuleType() == DeviceType.Fm458StatusOut || signal.GetModuleType() == DeviceType.Fm458StatusIn;
            }
        }

        public bool IsModeModule
        {
            get
            {
                return signal.GetModuleType() == DeviceType.Fm458ModeOut || signal.GetModuleType() == DeviceType.Fm458ModeIn;
            }
        }
    }

    public void Stop()
    {
        if( thread_ != null )
        {
            try
            {
                thread_cancelled_ = true;
                // Setting pause_ wakes the thread if it is waiting, so it can see the cancel flag;
                // the Join below has no timeout.
                pause_.Set();
                thread_.Join();

                thread_ = null;
                pause_.Close();
            }
            catch(System.Exception e)
            {
                object[] _params = new object[0];
                qualeliaLogger.DebugFormat("Error stopping FM458 status monitor: "+e.ToString(), _params );
            }
        }
    }
}
