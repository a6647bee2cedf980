namespace qualelia.Client.View.Plr.ViewObjects.Flatness
{
	partial class ControlRotors
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlRotors));
            this.panel = new System.Windows.Forms.Panel();
            this.checkGridLabels = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // panel
            // 
            resources.ApplyResources(this.panel, "panel");
            this.panel.Name = "panel";
            // 
            // checkGridLabels
            // 
            resources.ApplyResources(this.checkGridLabels, "checkGridLabels");
            this.checkGridLabels.Name = "checkGridLabels";
            this.checkGridLabels.UseVisualStyleBackColor = true;
            // 
            // ControlRotors
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkGridLabels);
            this.Controls.Add(this.panel);
            this.Name = "ControlRotors";
            this.ResumeLayout(false);
            this.PerformLayout();

		}

        #endregion

        private System.Windows.Forms.Panel panel;
        private System.Windows.Forms.CheckBox checkGridLabels;
    }
}
