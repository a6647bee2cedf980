/*
 * Builds an image-only ToolStrip in which each button carries a CommandID in its Tag and that ID's
 * string form as its Name, so a click is passed to the designer host's IMenuCommandService through
 * GlobalInvoke. Show docks the strip into a parent and fetches that service. It then copies the
 * initial states of the Undo, Redo, Delete, Copy and Paste buttons into their commands, and from
 * then on mirrors command changes back onto those buttons. Each selection change recomputes
 * whether Delete, Copy and Paste are enabled. Hide undoes what Show attached and reads the service
 * that Show stored, so it must follow Show.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

namespace qualelia.Client.View.Plr.Designer
{
    class PlrDesignerToolbar
    {
        /// <summary>
        /// The toolbar owned by this class; it is created in the constructor and added to a parent
        /// only by Show.
        /// </summary>
        ToolStrip toolbar;
        ToolStripButton toggleToolboxButton;

        PlrDesigner designer;
        /// <summary>
        /// Set only in Show; button clicks and every handler below read it, and the strip cannot be
        /// clicked until Show has added it to a parent.
        /// </summary>
        IMenuCommandService mcs;

        public PlrDesignerToolbar(PlrDesigner designer)
        {
            this.designer = designer;

            toolbar = new ToolStrip();
            toolbar.GripStyle = ToolStripGripStyle.Hidden;
            toolbar.Dock = DockStyle.Top;

            // design mode

            ToolStripButton btn = AddButton(Properties.Resources.Toolbar_StopDesign, Properties.Resources.DesignMode, PlrMenuCommands.StopDesign);
            // Starts checked to show that design mode is on; it is not among the synced buttons,
            // so its state is never updated from its command.
            btn.Checked = true;

            toggleToolboxButton = AddButton(Properties.Resources.Toolbar_HideToolbox, Properties.Resources.Toolbox, PlrMenuCommands.ToggleToolbox);
            // CheckOnClick flips the check locally on a click; OnToggleToolboxCommandChanged then
            // sets Checked and Text from the command whenever the command changes.
            toggleToolboxButton.CheckOnClick = true;

            // Adding the string "-" makes the ToolStrip insert a separator rather than a button.
            toolbar.Items.Add("-");

            // delete

            btn = AddButton(Properties.Resources.Properties, Properties.Resources.ShowProperties, PlrMenuCommands.ShowProperties);
            btn = AddButton(Properties.Resources.Toolbar_Delete, Properties.Resources.Delete, PlrMenuCommands.Delete);
            // Starts disabled; Show copies this state into the Delete command, after which the
            // command's state drives the button.
            btn.Enabled = false;

            toolbar.Items.Add("-");

            // copy & paste

            btn = AddButton(Properties.Resources.Toolbar_Copy, Properties.Resources.Copy, PlrMenuCommands.Copy);
            btn.Enabled = false;
            btn = AddButton(Properties.Resources.Toolbar_Paste, Properties.Resources.Paste, PlrMenuCommands.Paste);
            btn.Enabled = false;


            toolbar.Items.Add("-");

            // undo/redo

            btn = AddButton(Properties.Resources.Toolbar_Undo, Properties.Resources.Edit_UndoHS, PlrMenuCommands.Undo);
            btn.Enabled = false;
            btn = AddButton(Properties.Resources.Toolbar_Redo, Properties.Resources.Edit_RedoHS, PlrMenuCommands.Redo);
            btn.Enabled = false;

            toolbar.Items.Add("-");

            // horizontal alignement 

            AddButton(Properties.Resources.Toolbar_AlignLeft, Properties.Resources.AlignLeft, StandardCommands.AlignLeft);
            AddButton(Properties.Resources.Toolbar_AlignCenters, Properties.Resources.AlignCenters, StandardCommands.AlignVerticalCenters);
            AddButton(Properties.Resources.Toolbar_AlignRight, Properties.Resources.AlignRight, StandardCommands.AlignRight);

            toolbar.Items.Add("-");

            // vertical alignment

            AddButton(Properties.Resources.Toolbar_AlignTop, Properties.Resources.AlignTop, StandardCommands.AlignTop);
            AddButton(Properties.Resources.Toolbar_AlignMiddles, Properties.Resources.AlignMiddles, StandardCommands.AlignHorizontalCenters);
            AddButton(Properties.Resources.Toolbar_AlignBottom, Properties.Resources.AlignBottom, StandardCommands.AlignBottom);

            toolbar.Items.Add("-");

            // size the same

            AddButton(Properties.Resources.Toolbar_MakeSameWidth, Properties.Resources.MakeSameWidth, StandardCommands.SizeToControlWidth);
            AddButton(Properties.Resources.Toolbar_MakeSameHeight, Properties.Resources.MakeSameHeight, StandardCommands.SizeToControlHeight);

            toolbar.Items.Add("-");
            
            // space evenly

            AddButton(Properties.Resources.Toolbar_MakeHorizontalSpacingEqual, Properties.Resources.HorzSpaceEqually, StandardCommands.HorizSpaceMakeEqual);
            AddButton(Properties.Resources.Toolbar_MakeVerticalSpacingEqual, Properties.Resources.VertSpaceEqually, StandardCommands.VertSpaceMakeEqual);

            toolbar.Items.Add("-");
            
            // zorder

            AddButton(Properties.Resources.Toolbar_BringToFront, Properties.Resources.BringToFront, StandardCommands.BringToFront);
            AddButton(Properties.Resources.Toolbar_SendToBack, Properties.Resources.SendToBack, StandardCommands.SendToBack);

            // Switches every item to image-only display; a ToolStripButton's Text still appears as
            // its automatic tooltip.
            foreach (ToolStripItem item in toolbar.Items)
            {
                item.DisplayStyle = ToolStripItemDisplayStyle.Image;
            }
        }

        public void Show(Control parent)
        {
            parent.Controls.Add(toolbar);

            IDesignerHost host = designer.DesignerHost;

            mcs = (host.GetService(typeof(IMenuCommandService)) as IMenuCommandService);

            // These handlers must be attached before Paste is set below, so that changing Enabled
            // raises CommandChanged and the change reaches the button.
            AddCommandChangedHandler(PlrMenuCommands.Undo);
            AddCommandChangedHandler(PlrMenuCommands.Redo);
            AddCommandChangedHandler(PlrMenuCommands.Delete);
            AddCommandChangedHandler(PlrMenuCommands.Copy);
            AddCommandChangedHandler(PlrMenuCommands.Paste);

            // Sets Paste from CanPaste at once, because otherwise only a selection change would
            // refresh it.
            mcs.FindCommand(PlrMenuCommands.Paste).Enabled = PlrDesigner.CanPaste();

            MenuCommand cmd = mcs.FindCommand(PlrMenuCommands.ToggleToolbox);
            cmd.CommandChanged += OnToggleToolboxCommandChanged;
            // Called once directly so the toggle button shows the command's current state before
            // any change event fires.
            OnToggleToolboxCommandChanged(cmd, EventArgs.Empty);

            ISelectionService selsvc = host.GetService(typeof(ISelectionService)) as ISelectionService;
            selsvc.SelectionChanged += OnSelectionChanged; 
        }

        /// <summary>
        /// Detaches the strip from whatever parent Show gave it and unsubscribes the handlers Show
        /// added, using the service Show stored.
        /// </summary>
        public void Hide()
        {
            toolbar.Parent.Controls.Remove(toolbar);

            RemoveCommandChangedHandler(PlrMenuCommands.Undo);
            RemoveCommandChangedHandler(PlrMenuCommands.Redo);
            RemoveCommandChangedHandler(PlrMenuCommands.Delete);
            RemoveCommandChangedHandler(PlrMenuCommands.Copy);
            RemoveCommandChangedHandler(PlrMenuCommands.Paste);

            MenuCommand toggleToolbox = mcs.FindCommand(PlrMenuCommands.ToggleToolbox);
            toggleToolbox.CommandChanged -= OnToggleToolboxCommandChanged;

            ISelectionService selsvc = designer.DesignerHost.GetService(typeof(ISelectionService)) as ISelectionService;
            selsvc.SelectionChanged -= OnSelectionChanged; 
        }

        private ToolStripButton AddButton(string text, Image image, CommandID cmdId)
        {
            // Every button shares the OnDoCommand click handler, and the Tag tells it which
            // command to run.
            ToolStripButton btn = toolbar.Items.Add(text, image, OnDoCommand) as ToolStripButton;
            btn.Tag = cmdId;
            // This Name is the key later used to look the button up by command; all
            // PlrMenuCommands share one GUID but differ in ID, so the names stay distinct.
            btn.Name = cmdId.ToString();
            return btn;
        }

        private void AddCommandChangedHandler(CommandID cmdId)
        {
            // Returns without subscribing when there is no matching button or no registered
            // MenuCommand.
            ToolStripButton btn = toolbar.Items[cmdId.ToString()] as ToolStripButton;
            if (btn == null) return;

            MenuCommand cmd = mcs.FindCommand(cmdId);
            if (cmd == null) return;

            // At setup the button state is pushed into the command; from then on OnCommandChanged
            // copies state the other way.
            cmd.Enabled = btn.Enabled;
            cmd.Checked = btn.Checked;
            cmd.CommandChanged += OnCommandChanged;
        }

        private void RemoveCommandChangedHandler(CommandID cmdId)
        {
            // Removes only the shared OnCommandChanged handler.
            MenuCommand cmd = mcs.FindCommand(cmdId);
            if (cmd == null) return;

            cmd.CommandChanged -= OnCommandChanged;
        }

        void OnDoCommand(object sender, EventArgs e)
        {
            ToolStripItem menuItem = sender as ToolStripItem;
            if (menuItem == null) return;

            // A Tag that is not a CommandID is ignored.
            CommandID cmdId = menuItem.Tag as CommandID;

            if (cmdId != null)
                mcs.GlobalInvoke(cmdId);
        }

        void OnCommandChanged(object sender, EventArgs e)
        {
            MenuCommand cmd = sender as MenuCommand;
            if (cmd == null) return;

            // Finds the button by the same Name key that AddButton assigned.
            ToolStripButton btn = toolbar.Items[cmd.CommandID.ToString()] as ToolStripButton;
            if (btn == null) return;

            btn.Enabled = cmd.Enabled;
            btn.Checked = cmd.Checked;
        }

        void OnToggleToolboxCommandChanged(object sender, EventArgs e)
        {
            MenuCommand cmd = sender as MenuCommand;
            if (cmd != null)
            {
                toggleToolboxButton.Checked = cmd.Checked;
                // A checked command shows the hide-toolbox text and an unchecked one shows the
                // show-toolbox text.
                toggleToolboxButton.Text = (cmd.Checked) ?
                    Properties.Resources.Toolbar_HideToolbox :
                    Properties.Resources.Toolbar_ShowToolbox;
            }
        }

        private void OnSelectionChanged(object sender, EventArgs e)
        {
            // Counts the selected controls that map to a view. For example, selecting two view
            // controls gives 2 and enables Delete and Copy, while selecting only controls without
            // a view gives 0 and disables both.
            int numRelevantSelected = 0;
            ISelectionService selsvc = designer.DesignerHost.GetService(typeof(ISelectionService)) as ISelectionService;

            foreach (Control control in selsvc.GetSelectedComponents())
            {
                IView view = PlrSurface.GetViewFromControl(control);
                if (view != null) numRelevantSelected++;
            }

            mcs.FindCommand(PlrMenuCommands.Delete).Enabled = numRelevantSelected > 0;
            mcs.FindCommand(PlrMenuCommands.Copy).Enabled = numRelevantSelected > 0;
            // Paste depends only on CanPaste, not on the selection.
            mcs.FindCommand(PlrMenuCommands.Paste).Enabled = PlrDesigner.CanPaste();
        }
    }
}
