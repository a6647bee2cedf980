/*
 * Lets the user pick an overlay's signal channel, font, alignment and colours, and on OK can store
 * font, colours and alignment as profile defaults. The constructor swaps the designer's
 * placeholder text boxes for a channel tree combo and two generic value editors, so the properties
 * read and write those editors. Alignment is held as one ContentAlignment and exposed as separate
 * horizontal and vertical StringAlignment values.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using qualelia.View.Utility;
using qualelia.Client.View;

namespace qualelia.View.velveNor.Dialogs
{
	public class FormOverlay : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
        private Label label10;
        private TextBox tbAlign;
        private Label label8;
        private TextBox tbFont;
        private Label label3;
        private ButtonColorEdit btnColorFore;
        private Label label2;
        private ButtonColorEdit btnColorBack;
        private Button btnOk;
        private Label label1;
        private TextBox tbSignal;
		private CheckBox checkRegistry;
        private Panel panel1;
        private ToolTip toolTip1;
        /// <summary>
        /// These editors are created in the constructor; they replace tbAlign and tbFont and hold
        /// the dialog's values.
        /// </summary>
        private GenericValueEditor edAlign = null;
        private GenericValueEditor edFont = null;
		ChannelTreeCombobox combo = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormOverlay));
			this.label10 = new Label();
			this.tbAlign = new TextBox();
			this.label8 = new Label();
			this.tbFont = new TextBox();
			this.label3 = new Label();
			this.btnColorFore = new ButtonColorEdit();
			this.label2 = new Label();
			this.btnColorBack = new ButtonColorEdit();
			this.btnOk = new Button();
			this.label1 = new Label();
			this.tbSignal = new TextBox();
			this.checkRegistry = new CheckBox();
			this.panel1 = new Panel();
			this.toolTip1 = new ToolTip(this.components);
			this.SuspendLayout();
			// 
			// label10
			// 
			resources.ApplyResources(this.label10, "label10");
			this.label10.Name = "label10";
			// 
			// tbAlign
			// 
			resources.ApplyResources(this.tbAlign, "tbAlign");
			this.tbAlign.Name = "tbAlign";
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// tbFont
			// 
			resources.ApplyResources(this.tbFont, "tbFont");
			this.tbFont.Name = "tbFont";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// btnColorFore
			// 
			this.btnColorFore.AllowTransparant = false;
			resources.ApplyResources(this.btnColorFore, "btnColorFore");
			this.btnColorFore.ColorDialog = null;
			this.btnColorFore.Name = "btnColorFore";
			this.btnColorFore.SelectedColor = System.Drawing.Color.FromArgb(((byte)(255)), ((byte)(255)), ((byte)(255)));
			this.btnColorFore.UseVisualStyleBackColor = true;
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// btnColorBack
			// 
			this.btnColorBack.AllowTransparant = false;
			resources.ApplyResources(this.btnColorBack, "btnColorBack");
			this.btnColorBack.ColorDialog = null;
			this.btnColorBack.Name = "btnColorBack";
			this.btnColorBack.SelectedColor = System.Drawing.Color.FromArgb(((byte)(255)), ((byte)(255)), ((byte)(255)));
			this.toolTip1.SetToolTip(this.btnColorBack, resources.GetString("btnColorBack.ToolTip"));
			this.btnColorBack.UseVisualStyleBackColor = true;
			// 
			// btnOk
			// 
			resources.ApplyResources(this.btnOk, "btnOk");
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Name = "btnOk";
			this.btnOk.UseVisualStyleBackColor = true;
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// tbSignal
			// 
			resources.ApplyResources(this.tbSignal, "tbSignal");
			this.tbSignal.Name = "tbSignal";
			// 
			// checkRegistry
			// 
			resources.ApplyResources(this.checkRegistry, "checkRegistry");
			this.checkRegistry.Name = "checkRegistry";
			this.checkRegistry.UseVisualStyleBackColor = true;
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.BorderStyle = BorderStyle.FixedSingle;
			this.panel1.Name = "panel1";
			// 
			// toolTip1
			// 
			this.toolTip1.AutoPopDelay = 10000;
			this.toolTip1.InitialDelay = 250;
			this.toolTip1.ReshowDelay = 100;
			this.toolTip1.ShowAlways = true;
			this.toolTip1.ToolTipIcon = ToolTipIcon.Info;
			this.toolTip1.ToolTipTitle = "Right-click for transparency";
			// 
			// FormOverlay
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.checkRegistry);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.tbSignal);
			this.Controls.Add(this.label10);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.tbAlign);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.btnColorBack);
			this.Controls.Add(this.tbFont);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.btnColorFore);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormOverlay";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		public FormOverlay(IViewHost host)
		{
			InitializeComponent();

			// One ColorDialog serves both colour buttons, and only the background may be made
			// transparent.
			ColorDialog dlg = new ColorDialog();
			btnColorBack.AllowTransparant = true;
			btnColorBack.ColorDialog = btnColorFore.ColorDialog = dlg;

			edAlign = new GenericValueEditor(typeof(ContentAlignment));
            Switch(edAlign, tbAlign);
			edFont = new GenericValueEditor(typeof(System.Drawing.Font));
            Switch(edFont, tbFont);
			// If host does not implement IViewHost2, the as-cast passes null to the combo. The
			// tree is limited to normal channels.
			combo = new ChannelTreeCombobox(host as IViewHost2);
			combo.Tree.Filter = ChannelTreeFilter.NormalChannels;
            Switch(combo, tbSignal);
		}


        /// <summary>
        /// Puts cNew where cOld was, with the same tab order, position, anchoring and size, then
        /// detaches cOld. cOld.Parent must be read before it is cleared, so the Add comes first.
        /// </summary>
        private void Switch(Control cNew, Control cOld)
        {
            cNew.TabIndex = cOld.TabIndex;
            cNew.Location = cOld.Location;
            cNew.Anchor = cOld.Anchor;
            cNew.Size = cOld.Size;
            
            cOld.Parent.Controls.Add(cNew);
            cOld.Parent = null;
        }

		public bool SaveToRegistry
		{
			get { return checkRegistry.Checked; }
		}

		public string SignalId
		{
			get { return combo.ChannelId; }
			set { combo.ChannelId = value; }
		}

		/// <summary>
		/// This declaration hides Form.Font, so the overlay font can be reached only through a
		/// FormOverlay-typed reference.
		/// </summary>
		public System.Drawing.Font Font
		{
			get { return (Font)edFont.Value; }
            set { edFont.Value = value; }
		}

		/// <summary>
		/// x is horizontal and y vertical. Any value other than Near or Center falls to Far, so
		/// (Near, Far) gives BottomLeft and (Far, Center) gives MiddleRight.
		/// </summary>
		public void SetAlign(StringAlignment x, StringAlignment y)
		{
			if (x == StringAlignment.Near)
			{
				if (y == StringAlignment.Near) edAlign.Value = ContentAlignment.TopLeft;
				else if (y == StringAlignment.Center) edAlign.Value = ContentAlignment.MiddleLeft;
				else edAlign.Value = ContentAlignment.BottomLeft;
			}
			else if (x == StringAlignment.Center)
			{
				if (y == StringAlignment.Near) edAlign.Value = ContentAlignment.TopCenter;
				else if (y == StringAlignment.Center) edAlign.Value = ContentAlignment.MiddleCenter;
				else edAlign.Value = ContentAlignment.BottomCenter;
			}
			else
			{
				if (y == StringAlignment.Near) edAlign.Value = ContentAlignment.TopRight;
				else if (y == StringAlignment.Center) edAlign.Value = ContentAlignment.MiddleRight;
				else edAlign.Value = ContentAlignment.BottomRight;
			}
		}

		public StringAlignment AlignX
		{
			get 
			{
				StringAlignment al = StringAlignment.Near;
				ContentAlignment ce = (ContentAlignment)edAlign.Value;
				// ContentAlignment values are single bit flags. Masking with the centre column,
				// then the right column, finds the horizontal position; anything else, such as
				// TopLeft, stays Near.
				if ((ce & (ContentAlignment.MiddleCenter | ContentAlignment.TopCenter | ContentAlignment.BottomCenter)) != 0)
					al = StringAlignment.Center;
				else if ((ce & (ContentAlignment.MiddleRight | ContentAlignment.TopRight | ContentAlignment.BottomRight)) != 0)
					al = StringAlignment.Far;
				return al;
			}
		}

		public StringAlignment AlignY
		{
			get 
			{
				StringAlignment al = StringAlignment.Near;
				ContentAlignment ce = (ContentAlignment)edAlign.Value;
				// The same test on the middle and bottom rows: BottomCenter gives Far, which
				// undoes what SetAlign produced.
				if ((ce & (ContentAlignment.MiddleCenter | ContentAlignment.MiddleLeft | ContentAlignment.MiddleRight)) != 0)
					al = StringAlignment.Center;
				else if ((ce & (ContentAlignment.BottomCenter | ContentAlignment.BottomLeft | ContentAlignment.BottomRight)) != 0)
					al = StringAlignment.Far;
				return al;
			}
		}

		public Color Fore
		{
			get { return btnColorFore.SelectedColor; }
			set { btnColorFore.SelectedColor = value; }
		}

		public Color Back
		{
			get { return btnColorBack.SelectedColor; }
			set { btnColorBack.SelectedColor = value; }
		}

        private void btnOk_Click(object sender, EventArgs e)
        {
            // Defaults are written only when the checkbox is on, and alignment is stored as the
            // StringAlignment integer. Callers can read SaveToRegistry to learn this choice.
            if (checkRegistry.Checked)
            {
				CamViewPlugin.Profiler.WriteProfileFont("", "overlayFont", Font);
				CamViewPlugin.Profiler.WriteProfileColor("", "overlayFore", Fore);
				CamViewPlugin.Profiler.WriteProfileColor("", "overlayBack", Back);
				CamViewPlugin.Profiler.WriteProfileInt("", "overlayAlignX", (int)AlignX);
				CamViewPlugin.Profiler.WriteProfileInt("", "overlayAlignY", (int)AlignY);
            }
        }
	}
}
