/*
 * A signal link with no members of its own; ModuleLink.IsDeviceLink checks for this type.
 */
using System;

    [Serializable]
    public class DeviceLink : SignalLink
    {
        public DeviceLink(ModuleBase parent, string name, LinkDirection direction)
            : base(parent, name, direction)
        {
        }
    }
