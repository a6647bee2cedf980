// Stand-in for the PADT online server (COM type library PadtOnlineServerLib), the online history server of
// the PLC engineering tool, which is not here. This plain stand-in knows no PLC connections: it lists none
// and opens no online session, so the server reports that the session could not be created.
using System;
using System.Collections.Generic;

namespace PadtOnlineServerLib
{
	public interface IPadtOnlineServer
	{
		object GetOnlineSession(string sessionName, string user, string password, int flags);

		string GetFirstConnectionName();

		string GetNextConnectionName();
	}

	public interface IPadtOnlineSession
	{
		void SetNotifyWindow(int windowHandle);
	}

	public interface IPadtOnlineHistStatusSession
	{
		int ClearRange();

		int AddRange(string variables);

		int GetRange(int rangeIndex, string variables);

		int GetData(int rangeIndex, out object data);
	}

	public class PadtOnlineServerClass : IPadtOnlineServer
	{
		private readonly List<string> connections = new List<string>();
		private int next;

		public object GetOnlineSession(string sessionName, string user, string password, int flags)
		{
			return connections.Contains(sessionName) ? new object() : null;
		}

		public string GetFirstConnectionName()
		{
			next = 0;
			return GetNextConnectionName();
		}

		public string GetNextConnectionName()
		{
			return next < connections.Count ? connections[next++] : null;
		}
	}
}
