/*
 * SymbolFile (rest): an EtherCAT network description (EtherCATConfig XML) named by a SymbolKey is
 * copied into the local symbol folder when the original has another write time; SlaveInfo reads
 * one Slave element: its name and where its input (Recv) and output (Send) process data lie in
 * the process image (BitStart/BitLength, in bits; the logical address is the byte of BitStart).
 */
using System;
using System.IO;
using System.Xml;
using qualelia.Utility;

public partial class SymbolFile
{
  public SymbolFile(SymbolKey key, string symbolPath)
  {
    settings = key;
    string name = key.Path.Replace(":", "").Replace("\\", "").Replace("/", "");
    localFileName = Path.Combine(symbolPath, name);
    loadedTime = new DateTime(1970, 1, 1);
  }

  protected bool IsFileChanged()
  {
    try
    {
      if (string.IsNullOrEmpty(settings.Path) || !File.Exists(settings.Path))
        return false;
      DateTime remoteTime = File.GetLastWriteTimeUtc(settings.Path);
      if (File.Exists(localFileName) && File.GetLastWriteTimeUtc(localFileName) == remoteTime && remoteTime == loadedTime)
        return false;
      EnsureLocalDirectory();
      File.Copy(settings.Path, localFileName, true);
      File.SetLastWriteTimeUtc(localFileName, remoteTime);
      loadedTime = remoteTime;
      return true;
    }
    catch (Exception ex)
    {
      LogMessage(true, string.Format("Error copying {0} : {1}", settings.Path, ex.Message));
    }
    return false;
  }

  public partial class SlaveInfo
  {
    public SlaveInfo(XmlNode node)
    {
      Name = XmlHelper.LoadElementString(node.SelectSingleNode("Info"), "Name", "");
      ReadProcessData(node.SelectSingleNode("ProcessData/Recv"), out InputProcessDataStart, out InputProcessDataLength, out InputLogicalAddress, out InputLogicalStartBit);
      ReadProcessData(node.SelectSingleNode("ProcessData/Send"), out OutputProcessDataStart, out OutputProcessDataLength, out OutputLogicalAddress, out OutputLogicalStartBit);
    }

    private static void ReadProcessData(XmlNode node, out int start, out int length, out int address, out int startBit)
    {
      start = 0;
      length = 0;
      address = -1;
      startBit = 0;
      if (node == null)
        return;
      start = XmlHelper.LoadElementInt(node, "BitStart", 0);
      length = XmlHelper.LoadElementInt(node, "BitLength", 0);
      address = start / 8;
      startBit = start % 8;
    }
  }
}
