/*
 * Supplies the UI invoker and the handler through which the calculator posts result notifications.
 */
using System;
using System.ComponentModel;

namespace qualelia.FFT.Managed
{
    public interface ICalcClient
    {
        ISynchronizeInvoke Invoker { get; }
        EventHandler ResultAvailable { get; }
    }
}
