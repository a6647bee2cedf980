using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Resources;

using qualelia;

public class EditAccountForm : Form
{
    private Label label1;
    private Label label2;
    private Label label3;
    private TextBox tbDomain;
    private TextBox tbUserName;
    private TextBox tbPassword;
    private Button btOk;
    private Button btCancel;
    private System.ComponentModel.Container components;
    private UserAccount account;

    public EditAccountForm()
    {
        bool OK = false;
        try
        {
            InitializeComponent();
            OK = true;
        }
        finally
        {
            if (!OK)
                this.Dispose(true);
        }
    }

    public UserAccount Account
    {
        get { return account; }
        set { account = value; }
    }


    private void InitializeComponent()
    {
        ComponentResourceManager resources = null;
        resources = new ComponentResourceManager(typeof(EditAccountForm));
        this.label1 = new Label();
        this.label2 = new Label();
        this.label3 = new Label();
        this.tbDomain = new TextBox();
        this.tbUserName = new TextBox();
        this.tbPassword = new TextBox();
        this.btOk = new Button();
        this.btCancel = new Button();
        this.SuspendLayout();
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
        // label3
        // 
        resources.ApplyResources(this.label3, "label3");
        this.label3.Name = "label3";
        // 
        // tbDomain
        // 
        resources.ApplyResources(this.tbDomain, "tbDomain");
        this.tbDomain.Name = "tbDomain";
        // 
        // tbUserName
        // 
        resources.ApplyResources(this.tbUserName, "tbUserName");
        this.tbUserName.Name = "tbUserName";
        // 
        // tbPassword
        // 
        resources.ApplyResources(this.tbPassword, "tbPassword");
        this.tbPassword.Name = "tbPassword";
        // 
        // btOk
        // 
        resources.ApplyResources(this.btOk, "btOk");
        this.btOk.Name = "btOk";
        this.btOk.Click += new System.EventHandler(this.OnOkClick);
        // 
        // btCancel
        // 
        this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        resources.ApplyResources(this.btCancel, "btCancel");
        this.btCancel.Name = "btCancel";
        this.btCancel.Click += new System.EventHandler(this.OnCancelClick);
        // 
        // OPCUserAccountForm
        // 
        this.AcceptButton = this.btOk;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.btCancel;
        this.Controls.Add(this.btCancel);
        this.Controls.Add(this.btOk);
        this.Controls.Add(this.tbPassword);
        this.Controls.Add(this.tbUserName);
        this.Controls.Add(this.tbDomain);
        this.Controls.Add(this.label3);
        this.Controls.Add(this.label2);
        this.Controls.Add(this.label1);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "OPCUserAccountForm";
        this.ShowInTaskbar = false;
        this.Load += new System.EventHandler(this.OnFormLoad);
        this.ResumeLayout(false);
        this.PerformLayout();
    }


    private void OnFormLoad(object ep, EventArgs ev)
    {
        this.tbDomain.Text = this.account.Domain;
        this.tbUserName.Text = this.account.UserName;
        this.tbPassword.Text = this.account.Password;
    }
    
    private void OnOkClick(object sender, EventArgs e)
    {
        account.Domain = tbDomain.Text;
        account.UserName = this.tbUserName.Text;
        account.Password = this.tbPassword.Text;
        DialogResult = DialogResult.OK;
    }
    
    private void OnCancelClick(object sender, EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
    }
}
