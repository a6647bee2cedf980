/*
 * PlrMenuCommands holds the designer's own command IDs, numbered 1 to 8 under one GUID created
 * when the type first initializes, so they are distinct within a process but differ between runs.
 * PlrMenuCommandService extends MenuCommandService with a context menu built from a fixed set of
 * menu items, each tagged with its CommandID. Clicking an item sends its command through
 * GlobalInvoke, as the toolbar buttons do. The menu's contents are rebuilt on every
 * ShowContextMenu call.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace qualelia.Client.View.Plr.Designer
{
    class PlrMenuCommands
    {
        public static CommandID Delete;
        public static CommandID Undo;
        public static CommandID Redo;

        public static CommandID StopDesign;
        public static CommandID ToggleToolbox;

        public static CommandID Copy;
        public static CommandID Paste;

        public static CommandID ShowProperties;

        static PlrMenuCommands()
        {
            // A new GUID is made on each type initialization, so these IDs cannot be stored and
            // compared across runs.
            Guid g = Guid.NewGuid();

            Delete = new CommandID(g, 1);
            Undo = new CommandID(g, 2);
            Redo = new CommandID(g, 3);
            StopDesign = new CommandID(g, 4);
            ToggleToolbox = new CommandID(g, 5);
            Copy = new CommandID(g, 6);
            Paste = new CommandID(g, 7);
            ShowProperties = new CommandID(g, 8);
        }
    }

    class PlrMenuCommandService : MenuCommandService
    {
        /// <summary>
        /// One strip serves both menus; its items are cleared and re-added each time it is shown.
        /// </summary>
        private ContextMenuStrip contextMenu;

        /// <summary>
        /// These items are built once in the constructor and reused, so their shortcut keys and
        /// handlers stay the same each time the menu opens.
        /// </summary>
        private ToolStripMenuItem stopDesign;
        private ToolStripMenuItem showProperties;
        private ToolStripMenuItem delete;
        private ToolStripMenuItem copy;
        private ToolStripMenuItem paste;

        public PlrMenuCommandService(IServiceContainer container)
            : base(container)
        {
            contextMenu = new ContextMenuStrip();

            stopDesign = CreateMenuItem(Properties.Resources.Toolbar_StopDesign, Properties.Resources.DesignMode, PlrMenuCommands.StopDesign, Keys.Control | Keys.D);

            delete = CreateMenuItem(Properties.Resources.Toolbar_Delete, Properties.Resources.Delete, PlrMenuCommands.Delete, Keys.Delete); 
            copy = CreateMenuItem(Properties.Resources.Toolbar_Copy, Properties.Resources.Copy, PlrMenuCommands.Copy, Keys.Control | Keys.C); 
            paste = CreateMenuItem(Properties.Resources.Toolbar_Paste, Properties.Resources.Paste, PlrMenuCommands.Paste, Keys.Control | Keys.V);
            // Keys.None leaves Properties without a shortcut.
            showProperties = CreateMenuItem(Properties.Resources.Properties, Properties.Resources.ShowProperties, PlrMenuCommands.ShowProperties, Keys.None);
        }

        private ToolStripMenuItem CreateMenuItem(string text, Image image, CommandID cmdId, Keys shortcutKey)
        {
            // The Name uses the CommandID's string form, matching the toolbar's naming.
            return new ToolStripMenuItem(text, image, OnDoCommand)
            {
                Tag = cmdId,
                Name = cmdId.ToString(),
                ShortcutKeys = shortcutKey 
            };
        }

        void OnDoCommand(object sender, EventArgs e)
        {
            ToolStripItem menuItem = sender as ToolStripItem;
            if (menuItem == null) return;

            CommandID cmdId = menuItem.Tag as CommandID;

            if (cmdId != null)
                GlobalInvoke(cmdId);
        }

        /// <summary>
        /// ContainerMenu and SelectionMenu get their own item lists, and any other menu ID goes to
        /// the base implementation; Paste appears only if CanPaste is true at the moment the menu
        /// opens.
        /// </summary>
        public override void ShowContextMenu(CommandID menuID, int x, int y)
        {
            if (menuID == MenuCommands.ContainerMenu)
            {
                contextMenu.Items.Clear();
                contextMenu.Items.Add(showProperties);
                if (PlrDesigner.CanPaste())
                {
                    // The separator is added only together with Paste, so the container menu never
                    // shows two separators in a row.
                    contextMenu.Items.Add("-");
                    contextMenu.Items.Add(paste);
                }
                contextMenu.Items.Add("-");
                contextMenu.Items.Add(stopDesign);
                contextMenu.Show(x, y);
            }
            else if (menuID == MenuCommands.SelectionMenu)
            {
                // The selection menu adds Delete and Copy; neither menu offers Undo, Redo or the
                // toolbox toggle.
                contextMenu.Items.Clear();
                contextMenu.Items.Add(showProperties);
                contextMenu.Items.Add(delete);
                contextMenu.Items.Add("-");
                contextMenu.Items.Add(copy);
                if (PlrDesigner.CanPaste())
                {
                    contextMenu.Items.Add(paste);
                }
                contextMenu.Items.Add("-");
                contextMenu.Items.Add(stopDesign);
                contextMenu.Show(x, y);
            }
            else
                base.ShowContextMenu(menuID, x, y);
        }
    }
}
