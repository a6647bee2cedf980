namespace qualelia.View.GraphMan
{
	partial class Graph2DPropertiesControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Graph2DPropertiesControl));
            this.ckShowCrossProfile = new System.Windows.Forms.CheckBox();
            this.pnlSignals = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // ckShowCrossProfile
            // 
            resources.ApplyResources(this.ckShowCrossProfile, "ckShowCrossProfile");
            this.ckShowCrossProfile.Name = "ckShowCrossProfile";
            this.ckShowCrossProfile.UseVisualStyleBackColor = true;
            // 
            // pnlSignals
            // 
            resources.ApplyResources(this.pnlSignals, "pnlSignals");
            this.pnlSignals.Name = "pnlSignals";
            // 
            // Graph2DPropertiesControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ckShowCrossProfile);
            this.Controls.Add(this.pnlSignals);
            this.Name = "Graph2DPropertiesControl";
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion

        private System.Windows.Forms.CheckBox ckShowCrossProfile;
        private System.Windows.Forms.Panel pnlSignals;
	}
}
