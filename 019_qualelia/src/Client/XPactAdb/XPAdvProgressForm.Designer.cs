using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading;

namespace qualelia.Client.XPactAdb
{
    partial class XPAdvProgressForm : IDisposable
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
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(XPAdvProgressForm));
            this.updateTimer = new System.Windows.Forms.Timer(this.components);
            this.label3 = new System.Windows.Forms.Label();
            this.lbPartialStatus = new System.Windows.Forms.Label();
            this.lbPartialName = new System.Windows.Forms.Label();
            this.btAbort = new System.Windows.Forms.Button();
            this.pbTotal = new System.Windows.Forms.ProgressBar();
            this.pbPartial = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // updateTimer
            // 
            this.updateTimer.Interval = 200;
            this.updateTimer.Tick += new System.EventHandler(this.updateTimer_Tick);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // lbPartialStatus
            // 
            resources.ApplyResources(this.lbPartialStatus, "lbPartialStatus");
            this.lbPartialStatus.Name = "lbPartialStatus";
            // 
            // lbPartialName
            // 
            resources.ApplyResources(this.lbPartialName, "lbPartialName");
            this.lbPartialName.Name = "lbPartialName";
            // 
            // btAbort
            // 
            this.btAbort.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btAbort, "btAbort");
            this.btAbort.Name = "btAbort";
            this.btAbort.Click += new System.EventHandler(this.btAbort_Click);
            // 
            // pbTotal
            // 
            resources.ApplyResources(this.pbTotal, "pbTotal");
            this.pbTotal.Name = "pbTotal";
            // 
            // pbPartial
            // 
            resources.ApplyResources(this.pbPartial, "pbPartial");
            this.pbPartial.Name = "pbPartial";
            // 
            // XPAdvProgressForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.label3);
            this.Controls.Add(this.lbPartialStatus);
            this.Controls.Add(this.lbPartialName);
            this.Controls.Add(this.btAbort);
            this.Controls.Add(this.pbTotal);
            this.Controls.Add(this.pbPartial);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "XPAdvProgressForm";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Timer updateTimer;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label lbPartialStatus;
        private System.Windows.Forms.Label lbPartialName;
        private System.Windows.Forms.Button btAbort;
        private System.Windows.Forms.ProgressBar pbTotal;
        private System.Windows.Forms.ProgressBar pbPartial;
    }
}
