// Support classes of the server whose definitions were missing from this part (written from their callers).
using System;
using System.Configuration;
using System.IO;
using System.Threading;
using qualelia;

/// <summary>Holds a monitor lock on an object for the length of a using block.</summary>
internal sealed class LockScope : IDisposable
{
	private object lockObject;

	public LockScope(object lockObject)
		: this(lockObject, true)
	{
	}

	/// <summary>wait = false only tries to take the lock (see <see cref="HasLock"/>).</summary>
	public LockScope(object lockObject, bool wait)
	{
		if (wait)
		{
			Monitor.Enter(lockObject);
			locked = true;
		}
		else
		{
			locked = Monitor.TryEnter(lockObject);
		}
		this.lockObject = lockObject;
	}

	private bool locked;

	public bool HasLock()
	{
		return locked;
	}

	public void Dispose()
	{
		if (locked)
		{
			locked = false;
			Monitor.Exit(lockObject);
		}
	}

	/// <summary>Releases the lock before the end of the block.</summary>
	public void Exit()
	{
		Dispose();
	}

	/// <summary>Takes the lock again after <see cref="Exit"/>.</summary>
	public void Enter()
	{
		if (!locked)
		{
			Monitor.Enter(lockObject);
			locked = true;
		}
	}
}

/// <summary>Folders of the server: the program folder and its data folder (appSetting "DataPath", else the environment variable QUALELIA_DATA_PATH).</summary>
internal static class AppPaths
{
	private static string Normalize(string relative)
	{
		return relative.Replace('\\', Path.DirectorySeparatorChar);
	}

	public static string ProgramFolder
	{
		get { return AppDomain.CurrentDomain.BaseDirectory; }
	}

	public static string DataFolder
	{
		get
		{
			string path = ConfigurationManager.AppSettings["DataPath"];
			if (string.IsNullOrEmpty(path))
			{
				path = Environment.GetEnvironmentVariable("QUALELIA_DATA_PATH");
			}
			if (string.IsNullOrEmpty(path))
			{
				path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "qualeliaPDA");
			}
			return path;
		}
	}

	/// <summary>A path below the program folder.</summary>
	public static string GetPath(string relative)
	{
		return Path.Combine(ProgramFolder, Normalize(relative));
	}

	public static string GetAppPath(string relative)
	{
		return GetPath(relative);
	}

	public static string GetFullPath(string relative)
	{
		return GetPath(relative);
	}

	/// <summary>A path below the data folder.</summary>
	public static string GetProgramDataPath(string relative)
	{
		return Path.Combine(DataFolder, Normalize(relative));
	}

	public static string GetDataPath(string relative)
	{
		return GetProgramDataPath(relative);
	}

	public static string GetDataFolder(string relative)
	{
		return GetProgramDataPath(relative);
	}

	public static string GetConfigurationFile(string relative)
	{
		return GetProgramDataPath(relative);
	}

	/// <summary>True when the path is a rooted path of this machine (no network share).</summary>
	public static bool IsLocalRootedPath(string path)
	{
		if (string.IsNullOrEmpty(path) || !Path.IsPathRooted(path))
		{
			return false;
		}
		return !path.StartsWith("\\\\") && !path.StartsWith("//");
	}
}

/// <summary>
/// Time frame of the acquisition (all values in DateTime ticks): the static members describe the running
/// acquisition's data (Start..End), an instance is one measurement run of the server.
/// </summary>
internal partial class TimeBounds
{
	/// <summary>Finest time step of the acquisition: 1 ms.</summary>
	public const int Resolution = 10000;

	/// <summary>Base cycle of the acquisition.</summary>
	public static long CycleTime = 10 * Resolution;

	public const long MinValue = 0L;

	public const long MaxValue = long.MaxValue;

	public static long MaxTimebase = 1000 * Resolution;

	public static long MaxInterval = 100 * Resolution;

	/// <summary>Time the acquisition started.</summary>
	public static long Start;

	/// <summary>Time of the last acquired cycle.</summary>
	public static long End;

	/// <summary>Time axis origin of expression channels.</summary>
	public static long Origin
	{
		get { return Start; }
	}

	public static long Current
	{
		get { return End; }
	}

	public static long CurrentTicks
	{
		get { return End; }
	}

	public static long Now
	{
		get { return DateTime.Now.Ticks; }
	}

	public static int CycleCount
	{
		get { return (int)((End - Start) / CycleTime) + 1; }
	}

	public static int CycleTicks
	{
		get { return (int)CycleTime; }
	}

	private static CancelledException pendingRestart;

	/// <summary>Remembers the error that cancelled the run; the run restarts after the delay.</summary>
	public static void Attach(CancelledException error, TimeSpan delay)
	{
		pendingRestart = error;
		error.RestartDelay = delay;
	}
}

/// <summary>An acquisition cancelled by an error; when restartable the run is started again after a delay.</summary>
[Serializable]
internal partial class CancelledException : ServerException
{
	public bool Restartable;

	public TimeSpan RestartDelay;

	public CancelledException(bool restartable, object eventLog, string errorID, params object[] args)
		: base(errorID, args)
	{
		Restartable = restartable;
	}
}

/// <summary>Receives the messages and questions of a start or a validation.</summary>
internal interface IMessageSink
{
	void AddMessage(qualeliaMessageType type, string message);

	void Report(qualeliaMessageType type, string message);

	bool SupportsProfibusValidation();

	ContinueModeEnum ValidateProfibus(IProfibusInfoProvider provider);

	/// <summary>True when the failing part may be disabled and the start go on.</summary>
	bool CanDisable();

	/// <summary>Disables the failing part, reporting why.</summary>
	void DisableWithMessage(string message);
}

/// <summary>The checks of the IO configuration (005's ValidationContext) reporting to a sink.</summary>
internal sealed class SinkValidationContext : ValidationContext
{
	private readonly IMessageSink sink;

	public SinkValidationContext(IMessageSink sink)
	{
		this.sink = sink;
	}

	public override void Log(qualeliaMessageType type, string messageText, int boardID)
	{
		sink.AddMessage(type, messageText);
	}

	public override bool HasErrors { get; set; }
}

/// <summary>Shows a step of a long operation in the progress of the sink while it lasts.</summary>
internal sealed class ProgressScope : IDisposable
{
	private IMessageSink sink;

	public ProgressScope(IMessageSink sink, bool report, string text, int percent)
	{
		this.sink = sink;
		if (report && sink != null)
		{
			sink.Report(qualeliaMessageType.Info, text);
		}
	}

	public void Dispose()
	{
		sink = null;
	}
}

/// <summary>
/// Collects the messages of a validation or a start, nested in groups, and passes them on to the client's callback.
/// </summary>
internal abstract class ValidationLogBase : IMessageSink
{
	public const int MaxValidationMessages = 100;

	protected IValidateCallback m_oCallback;

	protected int m_iLevel;

	protected System.Collections.ArrayList m_oScopedMessages;

	protected int m_error_count;

	protected int m_warning_count;

	protected qualeliaMessageType m_messageType;

	protected qualeliaMessageType m_finalMessageType;

	protected ValidationLogBase(IValidateCallback callback)
	{
		m_oCallback = callback;
		m_oScopedMessages = new System.Collections.ArrayList();
		m_messageType = qualeliaMessageType.MsgOk;
		m_finalMessageType = qualeliaMessageType.MsgOk;
	}

	/// <summary>Worst message type reported so far.</summary>
	public qualeliaMessageType FinalMessageType
	{
		get { return m_finalMessageType; }
	}

	public abstract void AddMessage(qualeliaMessageType type, string message, int line, bool retrieved);

	public abstract void BeginGroup(bool scope_start, string message, int line);

	public abstract void EndGroup();

	public virtual void Finish()
	{
	}

	public void Close()
	{
		Finish();
		m_oCallback = null;
	}

	public void AddMessage(qualeliaMessageType type, string message)
	{
		AddMessage(type, message, -1, false);
	}

	public void Report(qualeliaMessageType type, string message)
	{
		AddMessage(type, message, -1, false);
	}

	/// <summary>Parts disabled during the start, with the reason.</summary>
	public System.Collections.Generic.List<string> DisabledParts = new System.Collections.Generic.List<string>();

	public virtual bool CanDisable()
	{
		return true;
	}

	public virtual void DisableWithMessage(string message)
	{
		DisabledParts.Add(message);
		AddMessage(qualeliaMessageType.Warning, message);
	}

	public virtual bool SupportsProfibusValidation()
	{
		return m_oCallback is IProfibusValidateCallback;
	}

	public virtual ContinueModeEnum ValidateProfibus(IProfibusInfoProvider provider)
	{
		return ((IProfibusValidateCallback)m_oCallback).ShowProfibusValidateDialog(provider);
	}
}

/// <summary>Keeps numbered backup copies of a configuration file in a folder.</summary>
internal static class FileBackup
{
	/// <summary>Copies the file into the folder as name_yyyyMMdd_HHmmss with its extension; keeps the newest maxCount copies.</summary>
	public static void Backup(string fileName, string folder, string name, int maxCount)
	{
		if (!File.Exists(fileName))
		{
			return;
		}
		Directory.CreateDirectory(folder);
		string extension = Path.GetExtension(fileName);
		string target = Path.Combine(folder, name + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + extension);
		File.Copy(fileName, target, true);
		string[] copies = Directory.GetFiles(folder, name + "_*" + extension);
		Array.Sort(copies, StringComparer.Ordinal);
		for (int i = 0; i < copies.Length - maxCount; i++)
		{
			File.Delete(copies[i]);
		}
	}
}

/// <summary>A log of a device subsystem (implemented by the protocol and diagnostic logs).</summary>
internal interface ISignalLog
{
	void LogInfo(string format, object arg0, object arg1, object arg2, object arg3, object arg4);

	void LogInfo(string format, object arg0, object arg1, object arg2, object arg3);

	void LogInfo(string format, object arg0, object arg1, object arg2);

	void LogInfo(string format, object arg0, object arg1);

	void LogInfo(string format, object arg0);

	void LogInfo(string format);

	void LogError(string format, object arg0, object arg1, object arg2, object arg3, object arg4);

	void LogError(string format, object arg0, object arg1, object arg2, object arg3);

	void LogError(string format, object arg0, object arg1, object arg2);

	void LogError(string format, object arg0, object arg1);

	void LogError(string format, object arg0);

	void LogError(string format);
}

/// <summary>A stopwatch for cycle times.</summary>
internal class HiResTimer
{
	private readonly System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();

	public void Start()
	{
		watch.Reset();
		watch.Start();
	}

	public void Stop()
	{
		watch.Stop();
	}

	public TimeSpan ElapsedTimeSpan
	{
		get { return watch.Elapsed; }
	}

	public long ElapsedMicroseconds
	{
		get { return watch.Elapsed.Ticks / 10; }
	}
}
