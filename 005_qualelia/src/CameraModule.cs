/*
 * Defines a primary link module that cannot be deleted. It offers qualeliaCaptureCAM as its only
 * child device type, and only until it holds 32 links. From then on GetModuleTypes returns null,
 * so no type is offered.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CameraModule : LinkBase
{

    public CameraModule(int moduleNr, InterfaceNode parentPc) :
        base(moduleNr, parentPc, LinkDirection.Primary)
    {
        moduleLinks = new List<SignalLink>(4);
    }

    public override bool IsDeletable => false;

    public override DeviceType[] GetModuleTypes(int index)
    {
        // only allow adding more modules to a signal module when max is not exceeded
        if (moduleLinks.Count >= 32)
            return null;

        List<DeviceType> moduleTypes = new List<DeviceType>(1);
        moduleTypes.Add(DeviceType.qualeliaCaptureCAM);

        DeviceType[] availiableModules = LinkBase.ToDeviceTypeArray(moduleTypes);

        return availiableModules;
    }
};
