/*
 * Owns a native mapping that is opened on first use and can be reopened on demand, all under one
 * lock. GetNativeHandle opens it through OpenTimedBlock once a lifetime is set, otherwise through
 * OpenBlock. At that moment it derives IsExtended and IsDisabled from fixed fields of the mapped
 * block. A one-shot ten second timer and Reload let the mapping be released and reopened, and
 * Dispose releases both the mapping and the timer.
 */
using System;
using System.Threading;

internal partial class UnmanagedDeviceHandle : IDisposable
{
  public bool IsInitialized;
  public bool IsExtended;
  public bool IsDisabled;
  private Timer releaseTimer;
  private object syncRoot;
  private unsafe void* nativeHandle;
  private bool hasLifetime;
  private TimeSpan lifetime;

  public unsafe UnmanagedDeviceHandle()
  {
    this.syncRoot = new object();
    this.nativeHandle = (void*)((IntPtr)(void*)0);
    this.releaseTimer = (Timer) null;
    this.hasLifetime = false;
    TimeSpan timeSpan = TimeSpan.FromTicks(0L);
    this.lifetime = timeSpan;
    this.IsInitialized = false;
  }

  private unsafe void Cleanup()
  {
    lock (this.syncRoot)
    {
      void* hMapping = this.nativeHandle;
      if (hMapping != null)
      {
        Module1.ReleaseMapping(hMapping);
        this.nativeHandle = (void*) (IntPtr) 0;
      }
      Timer timer = this.releaseTimer;
      if (timer != null)
        timer.Dispose();
      this.releaseTimer = (Timer) null;
    }
  }

  public void StartReleaseTimer()
  {
    if (this.releaseTimer != null)
      return;
    TimeSpan timeSpan = TimeSpan.FromSeconds(10.0);
    // Period -1 makes the timer fire once; later calls do nothing while a timer exists.
    this.releaseTimer = new Timer(new TimerCallback(this.OnReleaseTimer), (object) null, (int) timeSpan.TotalMilliseconds, -1);
  }

  public unsafe void* GetNativeHandle()
  {
    int num;
    lock (this.syncRoot)
    {
      // Flags are computed only when the block is opened, so they keep their values until the next
      // Reload.
      if (this.nativeHandle == (void*) (IntPtr) 0)
      {
        if (this.hasLifetime)
          this.nativeHandle = this.OpenTimedBlock();
        else
          this.nativeHandle = this.OpenBlock();
        LicenseBlock* block = (LicenseBlock*) this.nativeHandle;
        num = (*(int*) ((byte*) block + 80) & 65536) == 0 || *((byte*) block + 104) <= 0 || *((sbyte*) block + 8) == (sbyte) 0 ? 0 : 1;
        this.IsExtended = num != 0;
        Version version = Environment.OSVersion.Version;
        int num1 = version.Major * 1000;
        int num2 = version.Minor + num1;
        // Major*1000 + Minor reaches 6001 from OS version 6.1 on, where IsExtended also needs one
        // more bit of the block.
        if (this.IsExtended && num2 >= 6001)
          this.IsExtended = (*((byte*) block + 161) & 1) != 0;
        if (*(short*) ((byte*) block + 78) < 0)
          this.IsDisabled = true;
        else
          this.IsDisabled = false;
      }
    }
    return this.nativeHandle;
  }

  private unsafe void Reload(bool restartTimer)
  {
    lock (this.syncRoot)
    {
      void* hMapping = this.nativeHandle;
      if (hMapping != null)
        Module1.ReleaseMapping(hMapping);
      this.nativeHandle = (void*) (IntPtr) 0;
      this.IsInitialized = false;
      // The lock is reentrant, so GetNativeHandle can take it again while Reload holds it.
      this.GetNativeHandle();
      if (!restartTimer)
        return;
      // The timer is rearmed for another ten seconds only when asked and the reopened block is not
      // extended.
      if (this.IsExtended)
        return;
      TimeSpan interval = TimeSpan.FromMilliseconds(-1.0);
      TimeSpan timeSpan = TimeSpan.FromSeconds(10.0);
      this.releaseTimer.Change(timeSpan, interval);
    }
  }

  public void TryRelease()
  {
    this.Reload(true);
  }

  public unsafe DeviceSnapshot CreateSnapshot()
  {
    DeviceSnapshot snapshot;
    lock (this.syncRoot)
      snapshot = new SnapshotBuilder(this.nativeHandle, this.IsInitialized).Build();
    return snapshot;
  }

  public bool HasLifetime
  {
    get
    {
      return this.hasLifetime;
    }
  }

  public void SetLifetimeHours(int hours)
  {
    this.hasLifetime = true;
    // Only later opens use the timed block; an already open handle is kept.
    this.lifetime = TimeSpan.FromHours((double) hours);
  }

  public static unsafe string GetDriverName()
  {
    sbyte* driverName = Module1.GetDriverName();
    return System.Runtime.InteropServices.Marshal.PtrToStringAnsi(new IntPtr((void*) driverName));
  }

  private unsafe bool CheckLifetime()
  {
    // With no positive lifetime, -1 is written into the 16-bit field whose sign GetNativeHandle
    // uses for IsDisabled.
    if (this.lifetime.Ticks > 0L)
      return true;
    *(short*) ((byte*) this.nativeHandle + 78) = (short) -1;
    return false;
  }

  protected virtual void DisposeCore(bool disposing)
  {
    if (disposing)
      this.Cleanup();
  }

  public void Dispose()
  {
    this.DisposeCore(true);
    GC.SuppressFinalize((object) this);
  }
}
