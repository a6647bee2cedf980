/*
 * Abstract base for interface components that keeps a name prefix, bus and slot numbers, an
 * interrupt mode and an unmanaged handle. Setting InUse also writes the flag into the shared
 * configuration, under a key built from the prefix.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public abstract partial class ComponentBase : InterfaceNode, IDeserializationCallback, IValueSource, IStatefulResettable
{
  public bool BufferedMode;

  protected string namePrefix;

  protected bool inUse;

  protected InterruptModeType intMode;

  protected int busNr;

  protected int slotNr;

  [NonSerializedAttribute]
  protected unsafe void* nativeHandle;

  public override bool InUse
  {
    get
    {
      return inUse;
    }
    set
    {
      inUse = value;
      string str;
      // The key is the prefix plus "_InUse", e.g. prefix "Card0" gives "Card0_InUse", and the
      // stored value is 1 for true and 0 for false.
      str = namePrefix + "_InUse";
      int x;
      if (inUse) x = 1; else x = 0;
      config.FindDriverKey(str).value = x;
    }
  }

  public virtual InterruptModeType IntMode
  {
    get
    {
      return intMode;
    }
  }

  public virtual bool IsAvailable
  {
    get
    {
      return true;
    }
  }

  public virtual int BusNr
  {
    get
    {
      return busNr;
    }
    set
    {
      busNr = value;
    }
  }

  public virtual string NamePrefix
  {
    get { return namePrefix; }
  }

  public virtual unsafe void OnDeserialization(Object sender)
  {
    // The handle is excluded from serialization, so after deserialization it is set to -1 instead
    // of keeping the default null pointer.
    nativeHandle = (void*)-1;
  }

  // Method ----------------------------------------------------------------
  public virtual bool IsFixed()
  {
    return false;
  }

  public virtual void OnSlotChanged(int ampDist)
  {
  }

}
