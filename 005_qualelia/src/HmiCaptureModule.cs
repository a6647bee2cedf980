using System;
using System.Collections.Generic;

[Serializable]
public class HmiCaptureModule : LinkBase
{
    public HmiCaptureModule(int moduleNr, InterfaceNode parentPc) :
        base(moduleNr, parentPc, LinkDirection.Primary)
    {
        moduleLinks = new List<SignalLink>(4);
    }

    public override bool IsDeletable => false;

    public override void SetDeleted(bool value)
    {
        // ignore, module can't be deleted
        return;
    }

    public override DeviceType[] GetModuleTypes(int index)
    {
        // only allow adding more modules to a signal module when max is not exceeded
        if (moduleLinks.Count >= 32)
            return null;

        List<DeviceType> moduleTypes = new List<DeviceType>(1);
        moduleTypes.Add(DeviceType.qualeliaCaptureHMI);

        DeviceType[] availiableModules = LinkBase.ToDeviceTypeArray(moduleTypes);

        return availiableModules;
    }
};
