// The rest of ArchiverService: applying an archiver configuration (validated level by level), and the start,
// stop and manual trigger of the archive levels with the acquisition.
using System;
using System.Collections.Generic;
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
			if (level.Active && messages != null)
			{
				success &= ValidateLevel(level.FileConfig, boards, messages, level.Name, activeLevels, ref ok, compensatedPaths, ref ignorePath);
			}
		}
		if (!success || !apply)
		{
			return success;
		}
		lock (syncRoot)
		{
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
			running = true;
		}
		PdaServer.Instance.RaiseArchiverEvent(ArchiverEventFlag.Started, new object[] { PdaServer.Instance.MachineName });
	}

	public void Stop()
	{
		bool wasRunning;
		lock (stateLock)
		{
			wasRunning = running;
			foreach (ArchiverLevel level in Levels)
			{
				level.StopWriters(false, null);
			}
			Levels = new ArchiverLevel[0];
			running = false;
		}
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
			if (start)
			{
				Levels[levelIndex].ResumeWriters();
			}
			else
			{
				Levels[levelIndex].PauseWriters();
			}
		}
	}
}
