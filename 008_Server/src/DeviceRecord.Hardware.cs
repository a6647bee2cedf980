using System;
using System.Collections.Generic;
using System.Data;
using qualelia.IoConfiguration;

/// <summary>
/// Rest of DeviceRecord: the hardware boards and the address book of one device
/// (configuration) of the XPact project database.
/// </summary>
internal partial class DeviceRecord
{
    public string Name
    {
        get { return configuration.Name; }
    }

    /// <summary>
    /// Reads the hardware components of this device and adds a board for each known
    /// board model, with one link per channel. Boards are numbered over all devices
    /// (boardIndex); reflective memory boards take their interface position from rfmOffset.
    /// </summary>
    public void LoadHardware(ProjectDbAccess db, ref int boardIndex, ref int rfmOffset)
    {
        configuration.Boards.Clear();
        resultSet = db.GetHwComponents(Index, configuration.Name);
        while (resultSet.MoveNext())
        {
            string type = resultSet.GetString(1);
            for (int m = 0; m < boardModels.Length; m++)
            {
                BoardModel model = boardModels[m];
                if (!string.Equals(model.Name, type, StringComparison.OrdinalIgnoreCase))
                    continue;
                ProjectBoard board = new ProjectBoard(configuration, model.Name, resultSet.GetInt(2), model.IsVmi);
                for (int link = 0; link < model.Channels; link++)
                {
                    int position = model.IsVmi ? rfmOffset++ : boardIndex * 4 + link;
                    board.Links.Add(new ModuleLink5(board, link, position));
                }
                configuration.Boards.Add(board);
                boardIndex++;
                break;
            }
        }
        configuration.Boards.Sort();
    }

    /// <summary>
    /// Builds the address book of this device: one category per shared memory block
    /// (in the order BuildBlockList gives them offsets), holding the global variables
    /// of the block with their variables, and writes it to the device's .adr file.
    /// </summary>
    public void CreateAddressBook(ProjectDbAccess db, StringPairMap map, DataSet typeTable, ProgressTracker tracker)
    {
        List<BlockInfo> blocks = BuildBlockList(db, typeTable);
        List<CXPactSymCategory> categories = new List<CXPactSymCategory>();
        Dictionary<int, CXPactSymCategory> byBlock = new Dictionary<int, CXPactSymCategory>();
        for (int i = 0; i < blocks.Count; i++)
        {
            CXPactSymCategory category = new CXPactSymCategory("SHM" + blocks[i].TypeId.ToString(), blocks[i].Kind == 7 || blocks[i].Kind == 50);
            byBlock[blocks[i].TypeId] = category;
            categories.Add(category);
        }

        ResultSet globals = db.GetGlobalVariables(Index, configuration.Name);
        while (globals.MoveNext())
        {
            CXPactSymCategory category;
            if (!byBlock.TryGetValue(globals.GetInt(2), out category))
                continue;
            BlockInfo block = blocks.Find(b => b.TypeId == globals.GetInt(2));
            CXPactSymGlobal global = new CXPactSymGlobal(category, globals.GetString(1), block.TypeId, block.Kind);
            ResultSet instances = db.GetGlobalVariableInstances(globals.GetInt(0));
            int index = 0;
            while (instances.MoveNext())
            {
                string name = instances.GetString(1);
                string[] entry;
                string type = map.TryGetValue(name, out entry) ? entry[0] : "";
                int offset = block.Sequence < 0 ? instances.GetInt(2) : block.Sequence + instances.GetInt(2);
                global.Variables.Add(new CXPactSymVar(global, name, "", "", index++, type, offset));
            }
            category.Globals.Add(global);
        }
        WriteAddressbook(categories);
    }
}

internal partial class ProjectLoader
{
    /// <summary>The XPact project loaded last (the boards and links of its configurations).</summary>
    internal static ProjectData CurrentProject;
}

internal static class ProjectLinkLookup
{
    /// <summary>The module (board) a signal link belongs to.</summary>
    public static ModuleBase GetBoard(this SignalLink link)
    {
        return link.module;
    }

    /// <summary>The number of active links (channels) of the module.</summary>
    public static int GetChannelCount(this ModuleBase module)
    {
        return module.GetActiveLinkCount();
    }

    /// <summary>
    /// The link of the loaded XPact project at the interface position of the module's
    /// first link, or null when the module is linked to no task.
    /// </summary>
    public static ModuleLink5 GetInstance(this ModuleBase module)
    {
        ProjectData project = ProjectLoader.CurrentProject;
        if (project == null || module.Links == null || module.Links.Length == 0)
            return null;
        int position = module.Links[0].InterfacePos;
        foreach (ProjectConfiguration config in project.Configurations)
            foreach (ProjectBoard board in config.Boards)
                foreach (ModuleLink5 link in board.Links)
                    if (link.InterfacePos == position)
                        return link;
        return null;
    }
}
