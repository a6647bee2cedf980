using System;

/// <summary>
/// Abstract base for the I/O ports of a module.
/// </summary>
[Serializable]
public abstract class IoPort : ModuleBase {
    /// <summary>
    /// Direction of the port
    /// </summary>
    protected LinkDirection     direction;

    /// <summary>
    /// Default constructor.
    /// </summary>
    /// <param name="nr">zero based number of the port</param>
    /// <param name="ioDirection">direction of the port</param>
    public IoPort(int nr, LinkDirection ioDirection) :
        base(DeviceType.Dummy) 
    {
        direction = ioDirection;
        Name = (nr + 1). ToString();
    }

    /// <summary>
    /// Is the module deleted? --> always yes
    /// </summary>
    public override bool IsDeleted {
        get {
            return true;
        }
    }

    /// <summary>
    /// Error string
    /// </summary>
    public virtual string Error {
        set {
            errorString = value;
        }
    }
}
