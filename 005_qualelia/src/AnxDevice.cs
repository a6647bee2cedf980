/*
 * Sets up an annex interface module with one link at index 0 and exposes its listen port setting
 * from the driver key store.
 */
using System;
using System.Collections;

[Serializable()]
	public class AnxDevice : InterfaceNode
{	
	public AnxDevice(ModuleHost hw, IoConfig mod) : base(hw, mod)
	{
		links = new ArrayList(1);
		links.Add(new AnxLink(0, this)); 
		ApplyAnxState();
	}
  
  public void ApplyAnxState()
  {
    IoMap map = IoConfig.SharedKeyProvider;
    if (map == null)
      return;

    // Unlike the GCOM device, slot 0 is always checked whenever a map exists.
    map.CheckFreeMask(ConnectionType.Anx, 0);
    
  }
  
  public int DcsNetPortListen
  {
    get
    {
      return config.FindDriverKey("ANX_DCSNETPortListen").value;
    }
    set
    {
      // The value is clamped to 1..65535, so 0 becomes 1 and 70000 becomes 65535. The getter
      // returns the stored value as is.
      config.FindDriverKey("ANX_DCSNETPortListen").value = System.Math.Max(1, System.Math.Min(65535, value));
    }
  }
  
} // end of class AnxDevice
