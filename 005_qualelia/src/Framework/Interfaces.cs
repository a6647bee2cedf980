/*
 * Marker interfaces of the model's module, link and signal kinds (implemented by the classes,
 * asked for by the configuration editor, which is not part of this tree).
 */
internal interface ISignalModule
{
}

internal interface IConfigurable2
{
}

internal interface IConfigurable
{
}

internal interface IConfigurable3
{
}

public interface IBindingBase
{
}

internal interface IRequestSignal
{
}

internal interface IRegisterSignal
{
}

internal interface IDataItem
{
}

internal interface IRegistrable
{
}

/// <summary>a signal computed from an expression (virtual module, OPC output module)</summary>
public interface IExpressionSignal
{
    ExpressionInfo Info { get; set; }
}

public static class ExpressionSignalExtensions
{
    /// <summary>the expression text of the signal</summary>
    public static string GetExpression(this IExpressionSignal signal)
    {
        return signal.Info == null ? string.Empty : signal.Info._Deleted;
    }
}

internal interface IChannel
{
}

internal interface ITerminalSignal
{
}

internal interface ISignalItem
{
}

internal interface ISignalCommon
{
}

internal interface ISignal
{
}

internal interface IRangeModule
{
}

internal interface IPlc5AddressSignal
{
}

internal interface IPersistable
{
}

internal interface IPactItem
{
}

internal interface IModuleFactory
{
}

internal interface IHpciSignal
{
}

internal interface IFobDevice
{
}

internal interface IFileSignal
{
}

/// <summary>interfaces that run while acquisition is started</summary>
internal interface IStartStop
{
    void Start();
    void Stop();
}

internal interface IDataSource
{
}

internal interface IPersistable2
{
}

/// <summary>a CPU module that a Profibus sniffer can watch as its slave</summary>
public interface ICpuModule
{
    ModuleBase MasterModule { get; set; }
    /// <summary>the slave numbers this CPU answers on the given bus segment</summary>
    int[] GetActiveSlaves(int busNr);
}

/// <summary>a link between two SDC/TDC controllers (names of both ends, their software, the
/// shared memory of the link that 008's SDC report manager works on)</summary>
public interface ISDCInterfaceLink
{
    unsafe void* GetMemory();
    string BgtName { get; }
    string OwnName { get; }
    string PartnerName { get; }
    string SoftwareVersion { get; }
}

/// <summary>a PROFINET/Simotion controller module</summary>
internal interface IControllerModule
{
}
