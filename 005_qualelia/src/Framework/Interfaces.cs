/*
 * Marker interfaces of the model's module, link and signal kinds (implemented by the classes,
 * asked for by the configuration editor, which is not part of this tree).
 */
public interface ISignalModule
{
}

public interface IConfigurable
{
}

public interface IConfigurable3
{
}

public interface IBindingBase
{
}

public interface IRequestSignal
{
}

public interface IRegisterSignal
{
}

public interface IDataItem
{
}

public interface IRegistrable
{
}

public interface IExpressionSignal
{
}

public interface IChannel
{
}

public interface ITerminalSignal
{
}

public interface ISignalItem
{
}

public interface ISignalCommon
{
}

public interface ISignal
{
}

public interface IRangeModule
{
}

public interface IPlc5AddressSignal
{
}

public interface IPersistable
{
}

public interface IPactItem
{
}

public interface IModuleFactory
{
}

public interface IHpciSignal
{
}

public interface IFobDevice
{
}

public interface IFileSignal
{
}

/// <summary>interfaces that run while acquisition is started</summary>
public interface IStartStop
{
    void Start();
    void Stop();
}
