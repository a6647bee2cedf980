/*
 * Presets a DeviceSnapshot as type DEMO and returns new snapshots built from it.
 */
using System;

internal partial class SnapshotBuilder : DeviceSnapshot
{
    public SnapshotBuilder()
    {
        this.Type = "DEMO";
        this.Secure = "0000000";
    }

    public DeviceSnapshot CreateCopy()
    {
        return new DeviceSnapshot(this);
    }
}
