/*
 * Shared helpers: a Profiler created once with a fixed registry path, writing and reading a
 * channel reference as nested XML, and deep copying by round-tripping an object through binary
 * serialization.
 */
using System.IO;
using System.Xml;
using Microsoft.Win32;

using qualelia.View.Utility;


namespace qualelia.Utility
{
  class Util
  {
    static Util()
    {
      Profiler = new Profiler(@"Software\qualelia\qualeliaPda");
    }

    /// <summary>
    /// Profiler
    /// </summary>
    public static Profiler Profiler;

		public static void SaveChannel(XmlWriter xmlOut, string name, string id, bool bInUse)
		{
			xmlOut.WriteStartElement(name);
			xmlOut.WriteStartElement("Channel");
			xmlOut.WriteAttributeString("Id", id);
			// Writes the inverse flag: an in-use channel is stored as Invalid="0".
			xmlOut.WriteAttributeString("Invalid", bInUse?"0":"1");
			xmlOut.WriteEndElement();
			xmlOut.WriteEndElement();
		}

		public static void LoadChannel(XmlNode node, string name, ref string id, ref bool bInUse)
		{
			XmlNode cNode = node[name];
			// If either element is missing, id and bInUse keep the values the caller passed in.
			if (cNode == null) return;
			XmlElement channel = cNode["Channel"];
			if (channel == null) return;
			id = channel.GetAttribute("Id");
			// Any Invalid value other than "1", including a missing attribute, reads as in use.
			bInUse = channel.GetAttribute("Invalid") != "1";
		}


    public static string InvalidId = "~invalid~";
    public static string UnusedId = "~unused~";

  }

  class CloneHelper
  {
    private static System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
    public static object Clone(object val)
    {
      MemoryStream ms = new MemoryStream();
      ms.Seek(0, SeekOrigin.Begin);
      // Serialize throws if any object reachable from val is not serializable.
      bf.Serialize(ms, val);
      // Rewinds so Deserialize reads from the start of the written data.
      ms.Seek(0, SeekOrigin.Begin);
      return bf.Deserialize(ms);
    }
  }
}
