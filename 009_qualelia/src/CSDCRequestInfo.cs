/*
 * Serializable data a server sends back after checking a client/server document: a countdown, the
 * overall result and, when not everything is ok, a tree of SDCNode items.
 */
using System;
using System.Collections;

namespace qualelia
{
	/// <summary>
    /// Topologic information used by client/server-documents from server to client
	/// </summary>
	[Serializable()]
	public class CSDCRequestInfo
	{
		public int SecondsRemaining; //countdown time in seconds
		public bool AllOk; //if server has checked all signals and all is ok (so client can go on with this csd file)
        public bool GlobalError; //only filled/used when ServerCheck(false) returns 2, true means error is global for this csd
        public bool AutoDisable; //only filled/used when ServerCheck(false) returns 2, true means user can disable this csd in settings
        public string Status; //for inspection/debugging purposes
		public ArrayList Nodes; //only if not allok

		public CSDCRequestInfo()
		{
			Status = "";
			// Nodes starts empty rather than null, so callers can add to it straight away.
			Nodes = new ArrayList(2);
		}

		/// <summary>
		/// Item used in Topologic information used by client/server-documents from server to client
		/// </summary>
		[Serializable()]
		public class SDCNode
		{
			public string Text; //text of item, e.g. 
				//"Server 'Migration server' leeg" if lacking editing rights on this server
				//"Collections 'Coll1' en 'Coll2' bevatten altijd of nooit signalen." if collection reported by server with missing signals
			public int ImageIndex; //0(error), 1(want), 2(ok)
			public ArrayList Children; //next tree level

			public SDCNode(string text, int imageIndex)
			{
				Text = text;
				ImageIndex = imageIndex;
				// Children starts empty, so child nodes can be added directly; nodes nest through
				// Children to any depth.
				Children = new ArrayList(4);
			}
		}
	}
}
