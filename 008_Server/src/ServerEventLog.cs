// The server's log: the log file of qualelia.Logging, and for every message above Debug an entry in the
// event log "qualeliaPda Log" (the event history clients read) and a MessageLogged event to the clients.
using System;
using System.Diagnostics;
using qualelia;
using qualelia.Logging;

internal class ServerEventLog : Logger
{
	public const string LogName = "qualeliaPda Log";

	public const string SourceName = "qualeliaPDAServer";

	public ServerEventLog(string fileName)
		: base(fileName)
	{
		try
		{
			if (!EventLog.SourceExists(SourceName))
			{
				EventLog.CreateEventSource(SourceName, LogName);
			}
		}
		catch (Exception ex)
		{
			base.Log(Level.Debug, "Event log not available : " + ex.Message);
		}
	}

	public override void Log(Level level, string text)
	{
		base.Log(level, text);
		if (level == Level.Debug)
		{
			return;
		}
		qualeliaMessageType type = level == Level.Exception ? qualeliaMessageType.Error : level == Level.Warning ? qualeliaMessageType.Warning : qualeliaMessageType.Info;
		try
		{
			EventLogEntryType entryType = type == qualeliaMessageType.Error ? EventLogEntryType.Error : type == qualeliaMessageType.Warning ? EventLogEntryType.Warning : EventLogEntryType.Information;
			EventLog.WriteEntry(SourceName, text, entryType);
		}
		catch (Exception ex)
		{
			base.Log(Level.Debug, "Error writing event log : " + ex.Message);
		}
		PdaServer server = PdaServer.Instance;
		server.RaisePdaServerManagerEvent(PdaServerManagerEventFlag.MessageLogged, new object[] { server.MachineName, new MessageLoggedEventArgs(server.MachineName, DateTime.Now, type, text) });
	}
}
