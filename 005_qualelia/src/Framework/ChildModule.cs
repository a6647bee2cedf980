/*
 * ChildModule: a module that sits on a parent (gateway) module.
 */
using qualelia.IoConfiguration;

/// <summary>a module that sits on a parent (gateway) module</summary>
public interface ChildModule
{
    CanGatewayModule DeviceParent { get; set; }
}
