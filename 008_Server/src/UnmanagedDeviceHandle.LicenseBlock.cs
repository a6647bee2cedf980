// The rest of UnmanagedDeviceHandle (the licence block of the dongle, read through the driver) and the
// licence snapshot handed to the IO configuration. The dongle is a device: its stand-in (qualeliaHW.Dongle)
// reports no dongle, so every check below keeps failing as it does without one.
using System;
using System.Runtime.InteropServices;

internal struct LicenseBlock
{
}

internal partial class UnmanagedDeviceHandle
{
  private unsafe void* OpenBlock()
  {
    this.IsInitialized = qualeliaHW.Dongle.IsPresent;
    return (void*)qualeliaHW.Dongle.OpenBlock();
  }

  /// <summary>The block of the simulation mode (/qdrsim): valid while the lifetime lasts.</summary>
  private unsafe void* OpenTimedBlock()
  {
    void* block = this.OpenBlock();
    this.nativeHandle = block;
    this.CheckLifetime();
    this.StartReleaseTimer();
    return block;
  }

  private void OnReleaseTimer(object state)
  {
    if (this.hasLifetime)
      this.lifetime -= TimeSpan.FromSeconds(10.0);
    this.TryRelease();
  }

  public unsafe bool IsValid
  {
    get
    {
      this.GetNativeHandle();
      return this.IsInitialized && this.IsExtended && !this.IsDisabled;
    }
  }

  /// <summary>True when the dongle is valid and licensed to that customer and serial number.</summary>
  public unsafe bool Verify(string mobile, string serialnr)
  {
    if (!this.IsValid)
      return false;
    sbyte* block = (sbyte*)this.GetNativeHandle();
    return string.Compare(new string(block + 55), mobile) == 0 && string.Compare(new string(block + 8, 0, 7), serialnr) == 0;
  }
}

/// <summary>The licence of the dongle as the IO configuration sees it.</summary>
[Serializable]
internal class DeviceSnapshot : DongleInfo
{
  public string Type;

  public string Secure;

  public DeviceSnapshot()
  {
  }

  public DeviceSnapshot(DeviceSnapshot other)
    : base(other)
  {
    Type = other.Type;
    Secure = other.Secure;
  }
}

internal partial class SnapshotBuilder
{
  private unsafe byte* block;
  private bool initialized;

  public unsafe SnapshotBuilder(void* block, bool initialized)
    : this()
  {
    this.block = (byte*)block;
    this.initialized = initialized;
  }

  /// <summary>A snapshot of the licence block; without a dongle the DEMO snapshot.</summary>
  public unsafe DeviceSnapshot Build()
  {
    this.DongleFound = initialized;
    if (initialized && block != null)
    {
      this.SerialNumber = new string((sbyte*)(block + 8), 0, 7);
      this.Customer = new string((sbyte*)(block + 15));
      Marshal.Copy(new IntPtr(block + 88), this.Licenses, 0, this.Licenses.Length);
      this.Type = "DONGLE";
    }
    return CreateCopy();
  }
}
