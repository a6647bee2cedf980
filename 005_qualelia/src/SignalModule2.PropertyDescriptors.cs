/*
 * The missing half of SignalModule2: the grid entry for its (changeable) number of signals.
 */
using System.ComponentModel;

public partial class SignalModule2
{
    protected PropertyDescriptor GetSignalCountDescriptor(PropertyDescriptorCollection properties)
    {
        return new LockedPropertyDescriptor(properties["NrAnalogSignals"], bLocked);
    }
}
