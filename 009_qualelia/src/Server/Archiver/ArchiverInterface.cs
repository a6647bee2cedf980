using System;

namespace qualelia.Server.Archiver
{
  #region config datastructure

  /// <summary>
  /// Enumeration for types of triggers
  /// </summary>
  [Serializable]
  public enum TriggerType
  {
    RisingEdge,

    /// <summary>
    /// Trigger on falling digital signal edge
    /// </summary>
    FallingEdge,

    /// <summary>
    /// Trigger when analog signal > level
    /// </summary>
    AboveLevel,

    /// <summary>
    /// Trigger when analog signal is below level
    /// </summary>
    BelowLevel,

    // names used by the server (008)
    Increasing = AboveLevel,
    Decreasing = BelowLevel,
    ValueGreater = RisingEdge,
    ValueLess = FallingEdge
  }

  /// <summary>
  /// Enumeration for time based organization of directories
  /// </summary>
  [Serializable]
  public enum SubdirectoryOrganization
  {
    /// <summary>
    /// No subdirectories
    /// </summary>
    None,

    Hour,

    Day,

    Month,

    Week
  }

  /// <summary>
  /// Enumeration for different type of file naming
  /// </summary>
  [Serializable]
  [Flags]
  public enum FileNamingEnum
  {
    Base = 0x1,

    Index = 0x2,

    Date = 0x4,

    Techno = 0x8,

    Trigger = 0x10,

    Default = (Base | Index),

    None = 0x0,

    // names used by the server (008)
    DateTime = Date,
    DateDateTime = Date
  }

  [Serializable]
  public enum CleanupModeEnum
  {
    Quota,

    MinFreeSpace,

    MaxNrFiles,

    // names used by the server (008)
    TimeBased = MinFreeSpace,
    SizeBased = MaxNrFiles
  }

  [Serializable]
  public enum FilteringMode
  {
    None,

    Average,

    Min,

    Max,

    // names used by the server (008)
    SamplingToLower = None,
    Minimum = Min,
    Maximum = Max
  }

  [Serializable]
  public enum TriggerHandlingMode
  {
    Ignore, //Triggers are ignored during recording / post trigger. Timer is not extended.

    Overlapped, //Recording or PostTrigger is extended and pre trigger is inserted into current file.

    Extend, //Recording or PostTrigger is extended but no overlap in recording.

    StartNew //Current recording is closed and a new file is started + timer starts here. 
  }

  #endregion

  #region running data

  [Serializable]
  public enum ArchiverFileStatusEnum
  {
    Stopped,

    WaitForTrigger,

    Recording,

    PostTrigger,

    PausedWaitForTrigger,

    PausedRecording,

    PausedPostTrigger
  }

  #endregion
}
