/*
 * Declares the contract through which a client subscribes to live I/O values. Channels are added
 * or removed as SignalRequest arrays, and a handler is registered with Advise. New values then
 * arrive as an IoDataMessage through OnNewIoData or the matching delegate. The file also holds the
 * access, data type and message type enumerations, whose alias members give other parts of the
 * program their own names for the same values.
 */
using System;
using System.Runtime.Remoting.Messaging;

using qualelia.Utility;

namespace qualelia
{
  /// <summary>
  /// IO data provider interface. Use CreateIoDataProvider to get one
  /// </summary>
  public interface IIoDataProvider
  {
    void Clear();

    /// <summary>
    /// Update time. <see cref="TimeSpan.Zero"/> for event when changes only
    /// </summary>
    TimeSpan UpdateTime
    { get; }

    /// <summary>
    /// The array is passed by ref, so the implementation may hand back a different array to the
    /// caller.
    /// </summary>
    int AddChannels(ref SignalRequest[] requests);

    int RemoveChannels(SignalRequest[] requests);

    void Advise(IIoDataEventHandler eventHandler);

    void Unadvise(IIoDataEventHandler eventHandler);
  }

  public interface IIoDataEventHandler
  {
    void OnNewIoData(string serverName, IoDataMessage newData);
  }

  public delegate void NewIoDataEventHandler(string servername, IoDataMessage newData);

  [Serializable]
  [Flags]
  public enum AccessFlags
  {
    Unknown = 0x0,
    R = 0x1,
    W = 0x2,
    /// <summary>
    /// RW equals 0x3, so a value with both bits set compares equal to RW.
    /// </summary>
    RW = R | W
  }

  [Serializable]
  public enum DataType
  {
    dtBool,

    dtInt16,

    dtFloat,

    dtUInt32,

    dtByte,

    dtUInt16,

    dtInt32,

    dtMeasurex,

    dtInt16Big,

    dtUInt16Big,

    dtInt32Big,

    dtUInt32Big,

    dtFloatBig,

    dtCount4,

    dtCount8,

    dtDouble,

    dtInt16Dual,

    dtSSI4,

    dtSSI8,

    dtInt64,

    dtFpReal,

    dtInt24,

    dtS5Real,

    dtSCount4,

    dtSCount8,

    // names used by the expression engine (004) and the server (008)
    Analog = dtFloat,
    /// <summary>
    /// Each alias shares its target's value, so the two compare equal and cannot both appear as
    /// case labels in one switch. Enum.ToString may return any of the names that share a value.
    /// </summary>
    Digital = dtBool,
    Boolean = dtBool,
    qualeliaFloat = dtFloat,
    qualeliaBit = dtBool,
    qualeliaFixedPoint = dtInt16,
    qualeliaInt24 = dtInt24,
    dtShort = dtInt16,
    dtUshort = dtUInt16,
    dtInt = dtInt32,
    dtUint = dtUInt32,
    LONGINT = dtInt64,
    /// <summary>
    /// dtBool starts at 0, which puts dtSCount8 at 24 and dtMoms at 25. SINT8 is then 26, and BIT1,
    /// BYTE, CHAR and STRING continue implicitly at 27 to 30.
    /// </summary>
    dtMoms = dtSCount8 + 1,
    BOOLEAN = dtBool,
    BOOL = dtBool,
    INT16 = dtInt16,
    FLOAT = dtFloat,
    UINT32 = dtUInt32,
    UINT16 = dtUInt16,
    INT32 = dtInt32,
    UINT8 = dtByte,
    SINT8 = dtMoms + 1,
    BIT1,
    BYTE,
    CHAR,
    STRING
  }

  [Serializable]
  public enum qualeliaMessageType
  {
    Debug,

    Info,

    Warning,

    Error,

    // names used by the server (008)
    Information = Info,
    Informational = Info,
    MsgInfo = Info,
    MsgWarning = Warning,
    MsgError = Error,
    /// <summary>
    /// With Debug at 0 through Error at 3, MsgOk is 4, the only value outside the four base levels.
    /// </summary>
    MsgOk = Error + 1
  }
}
