// The rest of ArchiverService: applying an archiver configuration (validated level by level), and the start,
// stop and manual trigger of the archive levels and the QDR level with the acquisition.
using System;
using System.Collections.Generic;
using System.Threading;
using qualelia;
using qualelia.Logging;
using qualelia.Server.Archiver;
using qualelia.Utility;

internal partial class ArchiverService
{
	/// <summary>Validates the configuration against the IO configuration; with apply it becomes the archiver's.</summary>
	public bool Apply(ArchiverConfiguration config, IoConfig boards, bool apply, IMessageSink messages, ref bool restartRequired)
	{
		bool success = true;
		bool ok = true;
		bool ignorePath = false;
		List<Pair<string, string>> activeLevels = new List<Pair<string, string>>();
		List<string> compensatedPaths = new List<string>();
		for (int i = 0; i < config.Levels.Length; i++)
		{
			ArchiverLevelConfiguration level = config.Levels[i];
			// Only active levels are validated, and only when a message sink is given; with a null
			// sink no level is checked and success stays true.
			if (level.Active && messages != null)
			{
				success &= ValidateLevel(level.FileConfig, boards, messages, level.Name, activeLevels, ref ok, compensatedPaths, ref ignorePath);
				// The level joins activeLevels only after its own validation, so ValidateLevel
				// compares it only with the earlier active levels; the base directory is stored
				// upper-cased.
				activeLevels.Add(new Pair<string, string>(level.Name, level.FileConfig.BaseDirectory.ToUpper()));
				if (level.StartTrigger.UseTriggerPool)
					CheckTriggerSignals(level.StartTrigger.TriggerPool, boards, messages);
				if (level.StopTrigger.UseTriggerPool)
					CheckTriggerSignals(level.StopTrigger.TriggerPool, boards, messages);
			}
		}
		// With apply false this is a pure check: the result comes back and the current
		// configuration is left as it is.
		if (!success || !apply)
		{
			return success;
		}
		lock (syncRoot)
		{
			// Start builds the levels from Configuration, so a running archiver keeps the old
			// levels until it is stopped and started again; restartRequired tells the caller.
			restartRequired = running;
			Configuration = config;
			generation++;
		}
		PdaServer.Instance.RaiseArchiverEvent(ArchiverEventFlag.ConfigurationChanged, new object[] { PdaServer.Instance.MachineName, string.Empty });
		return true;
	}

	/// <summary>Starts the active levels of the configuration on the acquired signals.</summary>
	public void Start(IoConfig boards, SignalStore store)
	{
		lock (stateLock)
		{
			if (Configuration != null && Configuration.QdrLevel != null && Configuration.QdrLevel.Active)
			{
				// The QDR level is started before the archive levels, still inside stateLock.
				QdrLevel qdr = new QdrLevel(Configuration.QdrLevel);
				qdr.Start(boards, store, Configuration);
				qdrArchiver = qdr;
			}
			List<ArchiverLevel> levels = new List<ArchiverLevel>();
			if (Configuration != null)
			{
				foreach (ArchiverLevelConfiguration level in Configuration.Levels)
				{
					if (level.Active)
					{
						levels.Add(new ArchiverLevel(level));
					}
				}
			}
			Levels = levels.ToArray();
			foreach (ArchiverLevel level in Levels)
			{
				// Levels is set before Prepare, so all of them exist before any of them starts its
				// first file.
				level.Prepare(boards, store, Configuration);
			}
			// running must be true before the thread starts, because RunLevels leaves its loop as
			// soon as it reads false.
			running = true;
			cycleThread = new Thread(RunLevels);
			cycleThread.Name = "Archiver";
			cycleThread.IsBackground = true;
			cycleThread.Start();
		}
		PdaServer.Instance.RaiseArchiverEvent(ArchiverEventFlag.Started, new object[] { PdaServer.Instance.MachineName });
	}

	public void Stop()
	{
		bool wasRunning;
		lock (stateLock)
		{
			wasRunning = running;
			// Clearing running under the lock ends the cycle loop after its current pass; Join
			// waits up to five seconds for it.
			running = false;
		}
		if (cycleThread != null)
		{
			cycleThread.Join(TimeSpan.FromSeconds(5.0));
			cycleThread = null;
		}
		lock (stateLock)
		{
			foreach (ArchiverLevel level in Levels)
			{
				// Each level first stops its writers and then gives its signals back to the store.
				level.StopWriters(false, null);
				level.Release();
			}
			Levels = new ArchiverLevel[0];
			if (qdrArchiver != null)
			{
				qdrArchiver.Release();
				qdrArchiver = null;
			}
			running = false;
		}
		// The Stopped event is raised only when the archiver was actually running.
		if (wasRunning)
		{
			PdaServer.Instance.RaiseArchiverEvent(ArchiverEventFlag.Stopped, new object[] { PdaServer.Instance.MachineName });
		}
	}

	/// <summary>Starts or stops recording of a level by hand.</summary>
	public void ManualTrigger(int levelIndex, bool start)
	{
		lock (stateLock)
		{
			if (levelIndex < 0 || levelIndex >= Levels.Length)
			{
				throw new ArgumentOutOfRangeException("levelIndex");
			}
			Levels[levelIndex].Trigger(start);
		}
	}

	private Thread cycleThread;

	/// <summary>Writes what the acquisition appended into the levels' files, every 100 ms.</summary>
	private void RunLevels()
	{
		while (running)
		{
			lock (stateLock)
			{
				// The list is a copy of Levels with the QDR level's lines appended, taken after
				// the QDR level's own cycle has run.
				List<ArchiverLevel> levels = new List<ArchiverLevel>(Levels);
				if (qdrArchiver != null)
				{
					qdrArchiver.Cycle();
					levels.AddRange(qdrArchiver.Lines);
				}
				foreach (ArchiverLevel level in levels)
				{
					try
					{
						level.Cycle();
					}
					catch (Exception ex)
					{
						// A failing level is logged and skipped for this pass; the other levels
						// still run, and it is cycled again on the next pass.
						qualeliaLogger.Log(Level.Exception, ResourceText.GetFormatted2("ArchiverLevelStoppedOnError", level.Configuration.Name, ex.Message));
					}
				}
			}
			// The sleep is outside the lock, so Start, Stop and ManualTrigger can get stateLock
			// between passes.
			Thread.Sleep(100);
		}
	}
}
