namespace qualelia.Client.View.Plr.ViewObjects
{
    partial class CommandButtcalraZoDigChannel
    {        
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommandButtcalraZoDigChannel));
            this.cbDummy = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // cbDummy
            // 
            resources.ApplyResources(this.cbDummy, "cbDummy");
            this.cbDummy.FormattingEnabled = true;
            this.cbDummy.Name = "cbDummy";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // CommandButtcalraZoDigChannel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cbDummy);
            this.Name = "CommandButtonSetDigChannel";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ComboBox cbDummy;
        private System.Windows.Forms.Label label1;
    }
}
