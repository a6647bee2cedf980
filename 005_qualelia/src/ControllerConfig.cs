/*
 * Serializable bundle of controller settings: an address, a host identity, per-slave arrays,
 * analog and digital channel lists, a reset flag and a validation context.
 */
using System;
using System.Runtime;
using System.Runtime.CompilerServices;

[Serializable]
public class ControllerConfig
{
    public string IpAddress;
    public ModuleHost PhysicalId;
    public int[][] ActiveSlaves;
    public ushort[] ScanTime;
    public ushort[] SlaveTimeout;
    public AnalogChannel[] Analogs;
    public DigitalChannel[] Digitals;
    public bool ForceReset;
    public ValidationContext Reporter;
}
