/*
 * Two settings pages share one pattern: the host calls LoadSettings to fill the page from a
 * CommandButtonSettings, and SaveSettings to write the user's choice back. The layout page asks
 * the host for layout names through a service lookup. If the stored layout is not among them, it
 * selects the first entry instead. The activate page lists processes that have a main window and
 * keeps the previous entry selected when it reappears. Its test button activates whatever text the
 * combo box currently holds.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraGrid;

namespace qualelia.Client.View.Plr.ViewObjects
{
    internal class CommandButtonLayout : UserControl, ICommandButtonSettingsControl
    {
        System.ComponentModel.IContainer components;
        private ComboBox cbLayout;
        private Label label1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommandButtonLayout));
            this.cbLayout = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // cbLayout
            // 
            resources.ApplyResources(this.cbLayout, "cbLayout");
            this.cbLayout.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbLayout.FormattingEnabled = true;
            this.cbLayout.Name = "cbLayout";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // CommandButtonLayout
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cbLayout);
            this.Name = "CommandButtonLayout";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        private IViewHost host;
        public CommandButtonLayout(IViewHost host)
        {
            this.host = host;
            InitializeComponent();
        }

        #region ICommandButtonSettingsControl Members

        /// <summary>
        /// The list is refilled on every load. The stored layout is then matched against it, and an
        /// unmatched or null layout leaves SelectedItem null, which triggers the fallback to index
        /// 0.
        /// </summary>
        public void LoadSettings(CommandButtonSettings settings)
        {
            FillLayoutsCombobox();
            cbLayout.SelectedItem = settings.Layout;
            if (cbLayout.SelectedItem == null && cbLayout.Items.Count > 0)
                cbLayout.SelectedIndex = 0;         // 'default'-layout
        }

        public void SaveSettings(CommandButtonSettings settings)
        {
            // Yields null when nothing is selected, because the cast uses as rather than a direct
            // cast.
            settings.Layout = cbLayout.SelectedItem as string;
        }

        public Control SettingsControl
        {
            get { return this; }
        }

        #endregion

        /// <summary>
        /// Clearing first keeps repeated loads from duplicating entries. Each failed step returns
        /// with the list left empty: a host that is not IViewHost3, no IHostCommand service, or a
        /// GetLayouts result that is not a string array.
        /// </summary>
        private void FillLayoutsCombobox()
        {
            cbLayout.Items.Clear();

            IViewHost3 host3 = host as IViewHost3;
            if (host3 == null)
                return;

            IHostCommand hostCommand = host3.GetService(typeof(IHostCommand)) as IHostCommand;
            if (hostCommand == null)
                return;

            string[] layouts = hostCommand.DoCommand(HostCommand.GetLayouts, null) as string[];
            if (layouts == null)
                return;

            cbLayout.Items.AddRange(layouts);
        }

    }

    internal class CommandButtonActivate : UserControl, ICommandButtonSettingsControl
    {
        public CommandButtonActivate()
        {
            InitializeComponent();
        }

        #region ICommandButtonSettingsControl Members

        public void LoadSettings(CommandButtonSettings settings)
        {
            cbProcesses.Text = settings.Application;
            // The refresh runs after the stored text is set, so that text can be matched and
            // selected in the fresh list.
            btUpdateApp_Click(btUpdateApp, EventArgs.Empty);    // automatically search processes
        }

        public void SaveSettings(CommandButtonSettings settings)
        {
            settings.Application = cbProcesses.Text;
        }

        public Control SettingsControl
        {
            get { return this; }
        }

		#endregion

        private void btUpdateApp_Click(object sender, EventArgs e)
        {
            // The text is captured before the items are cleared, so a listed entry equal to it can
            // be selected again.
            string oldProcess = cbProcesses.Text;
            cbProcesses.BeginUpdate();
            cbProcesses.Items.Clear();
            try
            {
                System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcesses();
                // Sorting uses ProcessName, not the displayed file name, so entries appear in
                // process-name order.
                Array.Sort<System.Diagnostics.Process>(processes, delegate(System.Diagnostics.Process p1, System.Diagnostics.Process p2)
                { return p1.ProcessName.CompareTo(p2.ProcessName); });
                foreach (System.Diagnostics.Process p in processes)
                {
                    // Reading MainModule can throw for processes that cannot be inspected. The
                    // per-process catch skips only that process and lets the scan continue.
                    try
                    {
                        if (p.MainWindowHandle != IntPtr.Zero)  // only processes with windows
                        {
                            // For example, C:\Tools\app.exe with the window title Report becomes
                            // app.exe - "Report". A process with an empty title is listed as just
                            // app.exe.
                            string name = System.IO.Path.GetFileName(p.MainModule.FileName);
                            if (!string.IsNullOrEmpty(p.MainWindowTitle))   // append window title
                                name += " - \"" + p.MainWindowTitle + "\"";
                            cbProcesses.Items.Add(name);
                            // The match is exact and includes the title, so a process whose title
                            // changed is not reselected.
                            if (name == oldProcess)
                                cbProcesses.SelectedIndex = cbProcesses.Items.Count - 1;
                        }
                    }
                    catch (Exception)
                    { }
                    finally
                    { p.Dispose(); }
                }
            }
            catch (Exception)
            { }
            // EndUpdate sits outside the try blocks, so it runs even when the process scan throws
            // and is swallowed.
            cbProcesses.EndUpdate();
        }

        private void btTestActivate_Click(object sender, EventArgs e)
        {
            // The full combo text is passed, including any appended window title.
            CommandButtonViewObject.ActivateApplication(cbProcesses.Text);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources
                = new System.ComponentModel.ComponentResourceManager(typeof(CommandButtonActivate));
            this.btUpdateApp = new System.Windows.Forms.Button();
            this.btTestActivate = new System.Windows.Forms.Button();
            this.cbProcesses = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btUpdateApp
            // 
            resources.ApplyResources(this.btUpdateApp, "btUpdateApp");
            this.btUpdateApp.Name = "btUpdateApp";
            this.btUpdateApp.UseVisualStyleBackColor = true;
            this.btUpdateApp.Click += new System.EventHandler(this.btUpdateApp_Click);
            // 
            // btTestActivate
            // 
            resources.ApplyResources(this.btTestActivate, "btTestActivate");
            this.btTestActivate.Name = "btTestActivate";
            this.btTestActivate.UseVisualStyleBackColor = true;
            this.btTestActivate.Click += new System.EventHandler(this.btTestActivate_Click);
            // 
            // cbProcesses
            // 
            resources.ApplyResources(this.cbProcesses, "cbProcesses");
            this.cbProcesses.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.cbProcesses.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.cbProcesses.FormattingEnabled = true;
            this.cbProcesses.Name = "cbProcesses";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // CommandButtonActivate
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btUpdateApp);
            this.Controls.Add(this.btTestActivate);
            this.Controls.Add(this.cbProcesses);
            this.Name = "CommandButtonActivate";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private Button btUpdateApp;
        private Button btTestActivate;
        private ComboBox cbProcesses;
        private Label label1;
        System.ComponentModel.IContainer components;

    }
}
