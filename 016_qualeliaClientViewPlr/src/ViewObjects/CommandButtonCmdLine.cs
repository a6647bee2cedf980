/*
 * Edits one command-line string for a command button: LoadSettings fills the text box from the
 * settings, SaveSettings writes it back, and SettingsControl gives the host this control itself.
 * Browse strips surrounding quotes so an existing file can preselect the dialog, then quotes a
 * chosen path containing a space. Test runs the current box text through
 * CommandButtonViewObject.ExecuteCommandLine without saving it.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace qualelia.Client.View.Plr.ViewObjects
{
	internal class CommandButtonCmdLine : UserControl, ICommandButtonSettingsControl
	{
		private System.ComponentModel.IContainer components = null;
		private Button btBrowseCmd;
		private TextBox tbCmdLine;
		private Button btTestCmd;
		private Label label1;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose ();
			}
			base.Dispose (disposing);
		}
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommandButtonCmdLine));
            this.btBrowseCmd = new System.Windows.Forms.Button();
            this.tbCmdLine = new System.Windows.Forms.TextBox();
            this.btTestCmd = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btBrowseCmd
            // 
            resources.ApplyResources(this.btBrowseCmd, "btBrowseCmd");
            this.btBrowseCmd.Name = "btBrowseCmd";
            this.btBrowseCmd.UseVisualStyleBackColor = true;
            this.btBrowseCmd.Click += new System.EventHandler(this.btBrowseCmd_Click);
            // 
            // tbCmdLine
            // 
            resources.ApplyResources(this.tbCmdLine, "tbCmdLine");
            this.tbCmdLine.Name = "tbCmdLine";
            // 
            // btTestCmd
            // 
            resources.ApplyResources(this.btTestCmd, "btTestCmd");
            this.btTestCmd.Name = "btTestCmd";
            this.btTestCmd.UseVisualStyleBackColor = true;
            this.btTestCmd.Click += new System.EventHandler(this.btTestCmd_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // CommandButtonCmdLine
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btBrowseCmd);
            this.Controls.Add(this.tbCmdLine);
            this.Controls.Add(this.btTestCmd);
            this.Name = "CommandButtonCmdLine";
            this.ResumeLayout(false);
            this.PerformLayout();

        }



        #region Constructor
        public CommandButtonCmdLine()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent ();
		}
		#endregion Constructor

		#region ICommandButtonSettingsControl Members
		public void LoadSettings(CommandButtonSettings settings)
		{
			tbCmdLine.Text = settings.CmdLine;
		}

		public void SaveSettings(CommandButtonSettings settings)
		{
			settings.CmdLine = tbCmdLine.Text;
		}

		public Control SettingsControl
		{
			get
			{
				return this;
			}
		}
		#endregion

		private void btBrowseCmd_Click(object sender, EventArgs e)
		{
			try
			{
				using (var openFileDialog = new OpenFileDialog())
				{
					string path = tbCmdLine.Text;
					// A lone quote character both starts and ends with a quote, so the length
					// check keeps Substring from getting a length of -1.
					if (path.StartsWith("\"") && path.EndsWith("\"") && path.Length > 1)
						path = path.Substring(1, path.Length - 2);
					if (File.Exists(path))
						openFileDialog.FileName = path;
					if (openFileDialog.ShowDialog(ParentForm) == DialogResult.OK)
					{
						path = openFileDialog.FileName;
						// Only paths containing a space get quoted; for example C:\Tools\run.exe
						// stays bare.
						if (path.Contains(" "))
							path = "\"" + path + "\"";
						tbCmdLine.Text = path;
					}
				}
			}
			catch (Exception)
			{ }
		}

		private void btTestCmd_Click(object sender, EventArgs e)
		{
			CommandButtonViewObject.ExecuteCommandLine(tbCmdLine.Text);
		}

	}
}
