/*
 * Loads a device's settings from the project database into its ProjectConfiguration and writes the
 * device's address book. LoadResources and LoadNetworkAddresses clear lists of strings and refill
 * them row by row. BuildBlockList turns hardware components into BlockInfo entries, taking sizes
 * from a type table, and lays them out one after another. WriteAddressbook writes categories,
 * globals and variables as tab-separated lines.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Data;

using qualelia.IoConfiguration;

internal partial class DeviceRecord
{
    public int Index;
    private ProjectConfiguration configuration;
    private ResultSet resultSet;
    /// <summary>
    /// A static table shared by all records; each entry gives a board name with its Channels count
    /// and IsVmi flag.
    /// </summary>
    private static BoardModel[] boardModels = new BoardModel[]
    {
        new BoardModel("SM128", 2, false),
        new BoardModel("FOB-IO", 1, false),
        new BoardModel("FOB-IO-CPCI", 1, false),
        new BoardModel("FOB-4o", 4, false),
        new BoardModel("FOB-4o-CPCI", 4, false),
        new BoardModel("VMICPCI-5565", 4, true),
        new BoardModel("VMIPMC-5565", 4, true),
        new BoardModel("VMIPCI-5565", 4, true),
        new BoardModel("VMIPMC5579", 4, true),
        new BoardModel("VMIPCI-5579", 4, true)
    };

    /// <summary>
    /// Constructor. 
    /// </summary>
    public DeviceRecord(ProjectConfiguration config, int index)
    {
        configuration = config;
        Index = index;
        this.resultSet = null;
    }

    public string _Deleted
    {
        get { return configuration.Name; }
    }

    /// <summary>
    /// Load the list of device resources.
    /// </summary>
    public void LoadResources(ProjectDbAccess config)
    {
        // Clearing first means a repeated load replaces the list instead of appending duplicates.
        configuration.Resources.Clear();
        string name = configuration.Name;
        ResultSet resourcesdata = config.GetResources(Index, name);
        if (resourcesdata.MoveNext())
        {
            do
            {
                configuration.Resources.Add(resourcesdata.GetString(1));

            } while (resourcesdata.MoveNext());
        }
    }

    /// <summary>
    /// Load the list of device network addresses.
    /// </summary>
    public void LoadNetworkAddresses(ProjectDbAccess config)
    {
        configuration.NetworkAddresses.Clear();
        string name = configuration.Name;
        ResultSet addressesdata = config.GetNetworkInterfaces(Index, name);
        if (addressesdata.MoveNext())
        {
            do
            {
                configuration.NetworkAddresses.Add(addressesdata.GetString(4));

            } while (addressesdata.MoveNext());
        }

        // If there are one of more network addresses, set the FTP and DAQ
        // addresses to the first in the list.
        if (configuration.NetworkAddresses.Count > 0)
        {
            // Addresses that are already set are kept and only empty ones are filled, so with
            // addresses A and B both DAQ and FTP become A.
            if (configuration.DaqServer.DaqIpAddr.Length == 0)
                configuration.DaqServer.DaqIpAddr = configuration.NetworkAddresses[0];

            if (configuration.DaqServer.FtpIpAddr.Length == 0)
                configuration.DaqServer.FtpIpAddr = configuration.NetworkAddresses[0];
        }
    }

    /// <summary>
    /// Collects the hardware components of this device and assigns each
    /// of them its offset in the order of priority and address.
    /// </summary>
    private List<BlockInfo> BuildBlockList(ProjectDbAccess config, DataSet typeTable)
    {
        List<BlockInfo> blocks = new List<BlockInfo>();
        string name = configuration.Name;
        ResultSet components = config.GetHwComponents(Index, name);
        if (components.MoveNext())
        {
            do
            {
                string type = components.GetString(1);
                // Single quotes in the type are doubled so the value stays one literal in the
                // DataTable filter. Components whose type has no row are skipped.
                DataRow[] matches = typeTable.Tables[0].Select("type = '" + type.Replace("'", "''") + "'");
                if (matches.Length != 0)
                {
                    // Column 0 of the matching type row gives the block size and column 1 its
                    // count.
                    int size = Convert.ToInt32(matches[0][0]);
                    BlockInfo entry = new BlockInfo();
                    entry.TypeId = components.GetInt(0);
                    entry.Offset = components.GetInt(2);
                    entry.Priority = 0;
                    // Sequence -1 marks an entry as not yet placed; the placement loop below looks
                    // for it.
                    entry.Sequence = -1;
                    entry.Kind = components.GetInt(6);
                    entry.Size = size;
                    entry.Count = Convert.ToInt32(matches[0][1]);
                    blocks.Add(entry);
                }
            } while (components.MoveNext());
        }

        // take priority and kind from the parent component
        for (int i = 0; i < blocks.Count; i++)
        {
            // BlockInfo is a class, so changes made through entry update the list element itself.
            BlockInfo entry = blocks[i];
            int parentId = config.GetParentObjectId(entry.TypeId);
            // Each search restarts the component rows with Reset before walking them again. If no
            // row has the parent id, Priority stays 0 and Kind keeps its own value.
            components.Reset();
            while (components.MoveNext())
            {
                if (parentId == components.GetInt(0))
                {
                    // The parent's column 2 becomes the priority, and the entry's Kind is replaced
                    // only when it is 0.
                    entry.Priority = components.GetInt(2);
                    if (entry.Kind == 0)
                        entry.Kind = components.GetInt(6);
                    break;
                }
            }
        }

        // assign the offsets, lowest priority and lowest address first
        int offset = 0;
        bool done;
        // Each pass places one pending block. The lowest Priority wins and ties go to the lower
        // Offset; the block's Sequence becomes the running offset, which then grows by its Size.
        // For C (priority 0, size 8), B (priority 1, offset 4, size 32) and A (priority 1, offset
        // 8, size 16), C gets 0, B gets 8 and A gets 40.
        do
        {
            int best = -1;
            done = true;
            int minPriority = 10000;
            int minOffset = 0;
            for (int i = 0; i < blocks.Count; i++)
            {
                BlockInfo entry = blocks[i];
                if (entry.Sequence != -1)
                    continue;

                // Kinds 7 and 50 get Sequence 0 without taking space or counting as pending.
                if (entry.Kind == 7 || entry.Kind == 50)
                {
                    entry.Sequence = 0;
                    continue;
                }

                done = false;
                int priority = entry.Priority;
                // The best < 0 test accepts the first pending block whatever its priority.
                if (best < 0 || priority < minPriority || (priority == minPriority && entry.Offset < minOffset))
                {
                    best = i;
                    minPriority = priority;
                    minOffset = entry.Offset;
                }
            }
            // best stays -1 only when nothing was pending, and then done is true and the loop
            // ends.
            if (best >= 0)
            {
                blocks[best].Sequence = offset;
                offset = blocks[best].Size + offset;
            }
        } while (!done);

        return blocks;
    }

    /// <summary>
    /// Writes the address book of this device to its .adr file.
    /// </summary>
    private void WriteAddressbook(List<CXPactSymCategory> categories)
    {
        // This total goes in the header; two categories with 3 and 1 globals give 4.
        int globalCount = 0;
        for (int i = 0; i < categories.Count; i++)
            globalCount += categories[i].Globals.Count;

        string folder = AppPaths.GetDataFolder("XPact");
        if (!Directory.Exists(folder))
            Directory.CreateDirectory(folder);

        string name = configuration.Name;
        // The file is named after the device, is overwritten on each call and is encoded as code
        // page 1252.
        using (StreamWriter writer = new StreamWriter(Path.Combine(folder, name + ".adr"), false, Encoding.GetEncoding(1252)))
        {
            writer.WriteLine("Addressbook for " + configuration.Name);
            writer.WriteLine("Version\t1");
            writer.WriteLine("Categories\t" + categories.Count.ToString());
            writer.WriteLine("Globals\t" + globalCount.ToString());
            writer.WriteLine("");

            for (int c = 0; c < categories.Count; c++)
            {
                CXPactSymCategory category = categories[c];
                string rfm = category.IsRfm ? "1" : "0";
                // Each category line holds its name, its global count and 1 or 0 for IsRfm. Its
                // globals follow, indented one tab, and their variables are indented two tabs.
                writer.WriteLine("CAT\t{0}\t{1}\t{2}", category.Name, category.Globals.Count, rfm);

                for (int g = 0; g < category.Globals.Count; g++)
                {
                    CXPactSymGlobal global = category.Globals[g];
                    writer.WriteLine("\tGLOBAL\t{0}\t{1}\t{2}\t{3}",
                        global.Name, global.SHMBlockId, global.DriverId, global.Variables.Count);

                    for (int v = 0; v < global.Variables.Count; v++)
                    {
                        CXPactSymVar variable = global.Variables[v];
                        writer.WriteLine("\t\t{0}\t{1}\t{2}\t{3}\t{4}\t{5}",
                            variable.Name, variable.Unit, variable.Description,
                            variable.ArrayIndex.ToString(), variable.Datatype,
                            variable.RfmOffset.ToString());
                    }
                }
            }
        }
    }

    private class BoardModel
    {
        public string Name;
        public int Channels;
        public bool IsVmi;

        public BoardModel(string name, int channels, bool isVmi)
        {
            this.Name = name;
            this.Channels = channels;
            this.IsVmi = isVmi;
        }
    }
}

internal class BlockInfo
{
    public int TypeId;
    public int Offset;
    public int Priority;
    public int Sequence;
    public int Size;
    public int Kind;
    public int Count;

    public BlockInfo()
    {
    }
}

internal class BlockIndex
{
    public BlockInfo Block;
    public int Index;

    public BlockIndex(BlockInfo block, int index)
    {
        this.Block = block;
        this.Index = index;
    }
}
