/*
 * The missing half of HPCiModule: the property-grid entry that the HPCi data modules (not the
 * request module) show beside the time class — their number of result signals.
 */
using System.ComponentModel;

public partial class HPCiModule
{
    protected PropertyDescriptor GetMomentResultDisplayParameter(PropertyDescriptorCollection properties)
    {
        return new LockedPropertyDescriptor(properties["NrAnalogSignals"], bLocked);
    }
}
