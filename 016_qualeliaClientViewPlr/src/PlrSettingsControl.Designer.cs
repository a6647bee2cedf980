namespace qualelia.Client.View.Plr
{
  internal partial class PlrSettingsControl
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

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlrSettingsControl));
      this.btBackground = new qualelia.View.Utility.ButtonColorEdit();
      this.spWidth = new System.Windows.Forms.NumericUpDown();
      this.spHeight = new System.Windows.Forms.NumericUpDown();
      this.label1 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.rbSolid = new System.Windows.Forms.RadioButton();
      this.rbImage = new System.Windows.Forms.RadioButton();
      this.label3 = new System.Windows.Forms.Label();
      this.tbImage = new System.Windows.Forms.TextBox();
      this.btImageBrowse = new System.Windows.Forms.Button();
      ((System.ComponentModel.ISupportInitialize)(this.spWidth)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.spHeight)).BeginInit();
      this.SuspendLayout();
      // 
      // btBackground
      // 
      this.btBackground.ColorDialog = null;
      resources.ApplyResources(this.btBackground, "btBackground");
      this.btBackground.Name = "btBackground";
      this.btBackground.SelectedColor = System.Drawing.Color.White;
      this.btBackground.UseVisualStyleBackColor = true;
      this.btBackground.Click += new System.EventHandler(this.btBackground_Click);
      // 
      // spWidth
      // 
      resources.ApplyResources(this.spWidth, "spWidth");
      this.spWidth.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
      this.spWidth.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.spWidth.Name = "spWidth";
      this.spWidth.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
      // 
      // spHeight
      // 
      resources.ApplyResources(this.spHeight, "spHeight");
      this.spHeight.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
      this.spHeight.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.spHeight.Name = "spHeight";
      this.spHeight.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // rbSolid
      // 
      resources.ApplyResources(this.rbSolid, "rbSolid");
      this.rbSolid.Name = "rbSolid";
      this.rbSolid.TabStop = true;
      this.rbSolid.UseVisualStyleBackColor = true;
      // 
      // rbImage
      // 
      resources.ApplyResources(this.rbImage, "rbImage");
      this.rbImage.Name = "rbImage";
      this.rbImage.TabStop = true;
      this.rbImage.UseVisualStyleBackColor = true;
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // tbImage
      // 
      resources.ApplyResources(this.tbImage, "tbImage");
      this.tbImage.Name = "tbImage";
      this.tbImage.TextChanged += new System.EventHandler(this.tbImage_TextChanged);
      // 
      // btImageBrowse
      // 
      resources.ApplyResources(this.btImageBrowse, "btImageBrowse");
      this.btImageBrowse.Name = "btImageBrowse";
      this.btImageBrowse.UseVisualStyleBackColor = true;
      this.btImageBrowse.Click += new System.EventHandler(this.btImageBrowse_Click);
      // 
      // PlrSettingsControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.btImageBrowse);
      this.Controls.Add(this.tbImage);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.rbImage);
      this.Controls.Add(this.rbSolid);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.spHeight);
      this.Controls.Add(this.spWidth);
      this.Controls.Add(this.btBackground);
      this.Name = "PlrSettingsControl";
      ((System.ComponentModel.ISupportInitialize)(this.spWidth)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.spHeight)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    private qualelia.View.Utility.ButtonColorEdit btBackground;
    private System.Windows.Forms.NumericUpDown spWidth;
    private System.Windows.Forms.NumericUpDown spHeight;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.RadioButton rbSolid;
    private System.Windows.Forms.RadioButton rbImage;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.TextBox tbImage;
    private System.Windows.Forms.Button btImageBrowse;
  }
}
