using System.Windows.Forms;

namespace qualelia.View.GraphMan
{
    partial class PropertiesForm
    {
        private System.ComponentModel.IContainer components = null;
      private SplitContainer splitContainer1;
      private SplitContainer rightPane;
      private Button btCancel;
      private Button btOk;
      private Crownwood.DotNetMagic.Controls.TreeControl propTree;
      private CheckBox ckPreferences;
      private Button btApply;


        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
          System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertiesForm));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.propTree = new Crownwood.DotNetMagic.Controls.TreeControl();
            this.rightPane = new System.Windows.Forms.SplitContainer();
            this.btApply = new System.Windows.Forms.Button();
            this.ckPreferences = new System.Windows.Forms.CheckBox();
            this.btCancel = new System.Windows.Forms.Button();
            this.btOk = new System.Windows.Forms.Button();
            this.splitContainer1.Panel1.SuspendLayout();
          this.splitContainer1.Panel2.SuspendLayout();
          this.splitContainer1.SuspendLayout();
          this.rightPane.Panel2.SuspendLayout();
          this.rightPane.SuspendLayout();
          this.SuspendLayout();
          // 
          // splitContainer1
          // 
          this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
          resources.ApplyResources(this.splitContainer1, "splitContainer1");
          this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
          this.splitContainer1.Name = "splitContainer1";
          // 
          // splitContainer1.Panel1
          // 
          this.splitContainer1.Panel1.Controls.Add(this.propTree);
          // 
          // splitContainer1.Panel2
          // 
          this.splitContainer1.Panel2.Controls.Add(this.rightPane);
          // 
          // propTree
          // 
          this.propTree.AutoEdit = false;
          this.propTree.BorderStyle = Crownwood.DotNetMagic.Controls.TreeBorderStyle.None;
          resources.ApplyResources(this.propTree, "propTree");
          this.propTree.FocusNode = null;
          this.propTree.HotBackColor = System.Drawing.Color.Empty;
          this.propTree.HotForeColor = System.Drawing.Color.Empty;
          this.propTree.LabelEdit = false;
          this.propTree.Name = "propTree";
          this.propTree.SelectedNode = null;
          this.propTree.SelectedNoFocusBackColor = System.Drawing.SystemColors.Highlight;
          this.propTree.SelectMode = Crownwood.DotNetMagic.Controls.SelectMode.Single;
          this.propTree.AfterSelect += new Crownwood.DotNetMagic.Controls.NodeEventHandler(this.propTree_AfterSelect);
          // 
          // rightPane
          // 
          this.rightPane.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
          resources.ApplyResources(this.rightPane, "rightPane");
          this.rightPane.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
          this.rightPane.Name = "rightPane";
          // 
          // rightPane.Panel2
          // 
          this.rightPane.Panel2.Controls.Add(this.btApply);
          this.rightPane.Panel2.Controls.Add(this.ckPreferences);
          this.rightPane.Panel2.Controls.Add(this.btCancel);
          this.rightPane.Panel2.Controls.Add(this.btOk);
          // 
          // btApply
          // 
          resources.ApplyResources(this.btApply, "btApply");
          this.btApply.Name = "btApply";
          this.btApply.UseVisualStyleBackColor = true;
          this.btApply.Click += new System.EventHandler(this.btApply_Click);
          // 
          // ckPreferences
          // 
          resources.ApplyResources(this.ckPreferences, "ckPreferences");
          this.ckPreferences.Name = "ckPreferences";
          this.ckPreferences.UseVisualStyleBackColor = true;
          // 
          // btCancel
          // 
          resources.ApplyResources(this.btCancel, "btCancel");
          this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
          this.btCancel.Name = "btCancel";
          this.btCancel.UseVisualStyleBackColor = true;
          this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
          // 
          // btOk
          // 
          resources.ApplyResources(this.btOk, "btOk");
          this.btOk.Name = "btOk";
          this.btOk.UseVisualStyleBackColor = true;
          this.btOk.Click += new System.EventHandler(this.btOk_Click);
          // 
          // PropertiesForm
          // 
          this.AcceptButton = this.btOk;
          resources.ApplyResources(this, "$this");
          this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
          this.CancelButton = this.btCancel;
          this.Controls.Add(this.splitContainer1);
          this.Name = "PropertiesForm";
          this.splitContainer1.Panel1.ResumeLayout(false);
          this.splitContainer1.Panel2.ResumeLayout(false);
          this.splitContainer1.ResumeLayout(false);
          this.rightPane.Panel2.ResumeLayout(false);
          this.rightPane.Panel2.PerformLayout();
          this.rightPane.ResumeLayout(false);
          this.ResumeLayout(false);

        }

        #endregion        
    }
}
