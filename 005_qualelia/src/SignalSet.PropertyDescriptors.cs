/*
 * The missing half of SignalSet: the read-only grid entry showing which configuration type
 * (device type) the signal set was made for; several device types share this class.
 */
using System.ComponentModel;

public partial class SignalSet
{
    protected PropertyDescriptor ConfigTypePropertyDescriptor(PropertyDescriptorCollection properties)
    {
        return new LockedPropertyDescriptor(properties["Type"], true);
    }
}
