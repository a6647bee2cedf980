/*
 * Gathers the six settings of one GCOM link into a plain object, reading the same "GCOM" + number
 * + suffix keys as GcomDevice, and looks up a display name for the link's adapter.
 */
using System;

[Serializable]
public class GcomAdapterInfo
{
	public bool Active;
	public string Name;
	public string NdisName;
	public int NetID;
	public int Mode;
	public int MasterNodeID;
	public int LoggerNodeID;

	public GcomAdapterInfo(int i, SignalNames names)
	{
		int number = i;
		Active = IoMap.GetSetting("GCOM"+number.ToString()+"_Active").value != 0;
		NdisName = IoMap.GetSetting("GCOM"+number.ToString()+"_NdisAdapter").str;
		Mode = IoMap.GetSetting("GCOM"+number.ToString()+"_Mode").value;
		NetID = IoMap.GetSetting("GCOM"+number.ToString()+"_NetID").value;
		MasterNodeID = IoMap.GetSetting("GCOM"+number.ToString()+"_MasterNodeID").value;
		LoggerNodeID = IoMap.GetSetting("GCOM"+number.ToString()+"_LoggerNodeID").value;

		Name = "";
		// Name stays empty when no NdisNames entry equals NdisName exactly, case included. Names
		// is indexed in parallel, so it needs at least as many entries as NdisNames.
		for (int j = 0; j < names.NdisNames.Length; j++)
		{
			if (string.Compare(NdisName, names.NdisNames[j]) == 0 )
			{
				Name = names.Names[j];
				break;
			}
		}
	}
}//end class GcomAdapterInfo
