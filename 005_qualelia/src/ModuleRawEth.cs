/*
 * Builds one raw Ethernet adapter's state from IoMap settings keyed "RE" plus its id, and resolves
 * its display name by finding its NDIS name in a SignalNames pair of parallel arrays.
 */
using System;
using System.Collections;

[Serializable]
public class SignalNames
{
	public string[] Names;
	public string[] NdisNames;

	public SignalNames(ArrayList names, ArrayList ndisnames)
	{
		Names = (string[])names.ToArray(typeof(string));
		NdisNames = (string[])ndisnames.ToArray(typeof(string));
	}

    public SignalNames()
	{
		Names = new string[0];
		NdisNames = new string[0];
	}

}

[Serializable]
public class EthernetAdapter
{
	public bool Active;
	public string Name;
	public string NdisName;
	public string Multicast;

	public EthernetAdapter(int id, SignalNames info)
	{
		Active = (IoMap.GetSetting("RE"+id.ToString()+"_Active").value != 0) ;
		Multicast = IoMap.GetSetting("RE"+id.ToString()+"_MulticastAddress").str;
		NdisName =  IoMap.GetSetting("RE"+id.ToString()+"_NdisAdapter").str;
		Name = string.Empty;
		// Names and NdisNames are matched by index. The comparison is case-sensitive, the first
		// match wins, and Name stays empty when nothing matches.
		for (int i=0 ; i < info.NdisNames.Length ; i++)
			if (string.Compare(NdisName, info.NdisNames[i]) == 0)
			{
				Name = info.Names[i];
				break;
			}
	}
}
