/*
 * Builds a tree of EtherCAT symbols from an XML configuration file. The root block is named after
 * the master, each mapped slave becomes a child block, and the process image Inputs and Outputs
 * add nested blocks and variables, each with a byte address and bit number in the logical image.
 * Load chooses whether to parse again; Unload drops the tree. Lookups walk the tree by dotted
 * names, matching case-insensitively. Errors are logged and kept in LastError.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using qualelia.IoConfiguration;
using qualelia.Logging;
using qualelia.Utility;

public partial class SymbolFile
{
  public CEthercatBlock Root;
  protected string localFileName;
  protected bool bLoaded;
  protected DateTime loadedTime;
  protected string lastError;
  protected SymbolKey settings;

  public SymbolKey Settings
  {
    get { return settings; }
  }

  public string LastError
  {
    get { return lastError; }
    set { lastError = value; }
  }

  public virtual bool Load(bool force)
  {
    // An unforced call on an already loaded file returns false without checking the file; a forced
    // call still parses again only if the file changed.
    if (bLoaded && !force)
      return false;

    bool loaded = false;
    if (IsFileChanged() || !bLoaded)
    {
      LoadFromXml();
      loaded = true;
    }
    return loaded;
  }

  public void Unload()
  {
    bLoaded = false;
    Root = null;
  }

  /// <summary>
  /// A name such as "Master.Term1.Value" is matched part by part: the first part against Root, the
  /// middle parts against child blocks, and the last part against the variables of the block
  /// reached.
  /// </summary>
  public bool TryFindVariable(string name, ref CEthercatBlock block, ref CEthercatVar variable)
  {
    // This exit happens before the ref arguments are reset, so they keep the caller's values.
    if (string.IsNullOrEmpty(name) || Root == null)
      return false;

    block = null;
    variable = null;
    string[] parts = name.Split(new char[] { '.' });
    if (string.Compare(Root.Name, parts[0], true) != 0)
      return false;

    block = Root;
    for (int i = 1; i < parts.Length - 1; i++)
    {
      CEthercatBlock child = FindChildBlock(parts[i], block.Blocks);
      if (child == null)
        return false;
      block = child;
    }

    variable = FindChildVariable(parts[parts.Length - 1], block.Variables);
    if (variable == null)
    {
      // When the last part names a block rather than a variable, block is set to that block, so
      // the caller gets it even though the result is false.
      CEthercatBlock lastBlock = FindChildBlock(parts[parts.Length - 1], block.Blocks);
      if (lastBlock != null)
        block = lastBlock;
    }
    return variable != null;
  }

  public CEthercatVar FindVariable(string name)
  {
    CEthercatVar variable = null;
    CEthercatBlock block = null;
    if (TryFindVariable(name, ref block, ref variable))
      return variable;
    return null;
  }

  public virtual void LogMessage(bool isError, string message)
  {
    if (isError)
    {
      // Errors and plain messages are both logged at Debug level; only errors update LastError.
      lastError = message;
      qualeliaLogger.Log(Level.Debug, "Ethercat symbols ERROR: " + message);
    }
    else
    {
      qualeliaLogger.Log(Level.Debug, "Ethercat symbols: " + message);
    }
  }

  protected void EnsureLocalDirectory()
  {
    string directory = Path.GetDirectoryName(localFileName);
    if (!Directory.Exists(directory))
    {
      try
      {
        Directory.CreateDirectory(directory);
      }
      catch (Exception ex)
      {
        // A failure is logged, not thrown, so callers go on as if the directory existed.
        LogMessage(true, string.Format("Cannot create local symbol path {0} : {1}", directory, ex.Message));
      }
    }
  }

  protected void DeleteLocalFile()
  {
    if (File.Exists(localFileName))
    {
      try
      {
        // A failed delete is silently ignored.
        File.Delete(localFileName);
      }
      catch (Exception)
      {
      }
    }
  }

  protected bool LoadFromXml()
  {
    // Set first, so even a missing or unreadable file counts as loaded, and Load will not parse
    // again until it is forced or the file changes.
    bLoaded = true;
    try
    {
      if (!File.Exists(localFileName))
      {
        // With no file, the result is true only if a previously loaded tree was discarded.
        loadedTime = new DateTime(1970, 1, 1);
        if (Root != null)
        {
          Root = null;
          return true;
        }
        return false;
      }

      XmlDocument doc = new XmlDocument();
      // With no resolver, external resources referenced by the document are not fetched.
      doc.XmlResolver = null;
      doc.Load(localFileName);

      XmlElement config = doc.SelectSingleNode("EtherCATConfig/Config") as XmlElement;
      if (config == null)
        throw new Exception("Cannot find node EtherCATConfig\\Config");

      XmlNode masterName = config.SelectSingleNode("Master/Info/Name");
      if (masterName == null)
        throw new Exception("Cannot find node EtherCATConfig\\Config\\Master\\Info\\Name");

      // Root is assigned before the slaves are read, so a later exception leaves a partly built
      // tree in place.
      Root = new CEthercatBlock(null, masterName.InnerText, 0);

      List<SlaveInfo> slaves = new List<SlaveInfo>();
      // Searches all descendants of Config; slaves without a logical address in either direction
      // get no block and cannot own variables.
      foreach (XmlNode slaveNode in config.GetElementsByTagName("Slave"))
      {
        SlaveInfo slave = new SlaveInfo(slaveNode);
        if (slave.IsMapped)
        {
          slaves.Add(slave);
          Root.Blocks.Add(new CEthercatBlock(Root, slave.Name, 3));
        }
      }

      XmlElement inputs = config.SelectSingleNode("ProcessImage/Inputs") as XmlElement;
      if (inputs != null)
      {
        foreach (XmlNode variableNode in inputs.GetElementsByTagName("Variable"))
          AddVariable(variableNode, slaves, false);
      }

      XmlElement outputs = config.SelectSingleNode("ProcessImage/Outputs") as XmlElement;
      if (outputs != null)
      {
        foreach (XmlNode variableNode in outputs.GetElementsByTagName("Variable"))
          AddVariable(variableNode, slaves, true);
      }
    }
    catch (Exception ex)
    {
      LogMessage(true, string.Format("Error accessing {0} : {1}", localFileName, ex.Message));
    }
    // Returns true even after a parse error, which has already been logged.
    return true;
  }

  protected void AddVariable(XmlNode node, List<SlaveInfo> slaves, bool output)
  {
    string fullName = XmlHelper.LoadElementString(node, "Name", "");
    string[] parts = fullName.Split(new char[] { '.' });

    // The first name part must be a mapped slave; since the slave blocks already sit under Root
    // with those names, the walk below starts by reaching that slave's block.
    SlaveInfo slave = FindSlave(parts[0], slaves);
    if (slave == null)
      return;

    string comment = "";
    XmlNode commentNode = node["Comment"];
    if (commentNode != null)
      comment = commentNode.InnerText;

    string dataType = XmlHelper.LoadElementString(node, "DataType", "");
    int bitOffset = XmlHelper.LoadElementInt(node, "BitOffs", 0);

    int address = 0;
    int bitNr = 0;
    if (output)
    {
      // Example: BitOffs 100, OutputProcessDataStart 96, length 16 gives relative 4; with start
      // bit 6 the bit is 10, so address is OutputLogicalAddress + 1 and bitNr 2. Offsets outside
      // the slave's range are skipped.
      int relative = bitOffset - slave.OutputProcessDataStart;
      if (relative < 0 || relative >= slave.OutputProcessDataLength)
        return;
      int bit = slave.OutputLogicalStartBit + relative;
      address = slave.OutputLogicalAddress + bit / 8;
      bitNr = bit % 8;
    }
    else
    {
      int relative = bitOffset - slave.InputProcessDataStart;
      if (relative < 0 || relative >= slave.InputProcessDataLength)
        return;
      int bit = slave.InputLogicalStartBit + relative;
      address = slave.InputLogicalAddress + bit / 8;
      bitNr = bit % 8;
    }

    CEthercatBlock block = Root;
    // Missing intermediate blocks are created on the way, tagged 2 for outputs and 1 for inputs.
    for (int i = 0; i < parts.Length - 1; i++)
    {
      CEthercatBlock child = FindChildBlock(parts[i], block.Blocks);
      if (child == null)
      {
        child = new CEthercatBlock(block, parts[i], output ? 2 : 1);
        block.Blocks.Add(child);
      }
      block = child;
    }

    block.Variables.Add(new CEthercatVar(block, parts[parts.Length - 1], dataType, comment, address, bitNr, output));
  }

  /// <summary>
  /// Case-insensitive linear search; the first match wins when names repeat.
  /// </summary>
  public static SlaveInfo FindSlave(string name, List<SlaveInfo> slaves)
  {
    for (int i = 0; i < slaves.Count; i++)
    {
      if (string.Compare(name, slaves[i].Name, true) == 0)
        return slaves[i];
    }
    return null;
  }

  public static CEthercatBlock FindChildBlock(string name, List<CEthercatBlock> blocks)
  {
    for (int i = 0; i < blocks.Count; i++)
    {
      if (string.Compare(name, blocks[i].Name, true) == 0)
        return blocks[i];
    }
    return null;
  }

  public static CEthercatVar FindChildVariable(string name, List<CEthercatVar> variables)
  {
    for (int i = 0; i < variables.Count; i++)
    {
      if (string.Compare(name, variables[i].Name, true) == 0)
        return variables[i];
    }
    return null;
  }

  public partial class SlaveInfo
  {
    public string Name;
    public int InputProcessDataStart;
    public int InputProcessDataLength;
    public int InputLogicalAddress;
    public int InputLogicalStartBit;
    public int OutputProcessDataStart;
    public int OutputProcessDataLength;
    public int OutputLogicalAddress;
    public int OutputLogicalStartBit;

    /// <summary>
    /// A negative logical address means no mapping in that direction; the slave counts as mapped
    /// when either direction has one.
    /// </summary>
    public bool IsMapped
    {
      get { return !(InputLogicalAddress < 0 && OutputLogicalAddress < 0); }
    }
  }
}
