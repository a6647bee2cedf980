/*
 * Stacks a top control over a bottom control, with a draggable splitter between them. It raises
 * one BeginDrag and one EndDrag for each splitter drag, can hide the bottom control together with
 * its splitter, and prints the printable children scaled into the print rectangle. ShowBottom and
 * Print depend on the child order set in the constructor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using qualelia;
using qualelia.Client.View;
using Crownwood.DotNetMagic.Common;
using qualelia.View.GraphMan;
using qualelia.View.Common;
using qualelia.View.Utility;
using qualelia.Client.Data;

namespace qualelia.View.GraphMan
{
    class CustomSplitContainer : Control, IPrintable
    {
        CustomSplitter splitter;
        bool bMoving;
        bool bShowBottom;
        /// <summary>
        /// The starting size is just large enough for both controls and the splitter.
        /// </summary>
        public CustomSplitContainer(Control topControl, Control bottomControl)
        {
            splitter = new CustomSplitter();
            splitter.Dock = DockStyle.Bottom;
            splitter.MinSize = 0;
            splitter.SplitterMoving += new SplitterEventHandler(splitter_SplitterMoving);
            splitter.SplitterMoved += new SplitterEventHandler(splitter_SplitterMoved);

            Size = new Size(
                Math.Max(topControl.Width, bottomControl.Width),
                topControl.Height + bottomControl.Height + splitter.Height);
            topControl.Dock = DockStyle.Fill;
            bottomControl.Dock = DockStyle.Bottom;


            // Order matters: WinForms docks from the end of the collection, so the bottom control
            // claims the bottom edge first, the splitter sits above it and the top control fills
            // the rest. Index 0 is also the control that gets focus and the only one printed while
            // the bottom is hidden.
            Controls.AddRange(new Control[] { topControl, splitter, bottomControl });
            bShowBottom = true;
        }

        private void splitter_SplitterMoving(object sender, SplitterEventArgs e)
        {
            // SplitterMoving fires many times during one drag; this flag limits BeginDrag to the
            // first one.
            if (bMoving) return;
            bMoving = true;
            if (BeginDrag != null)
                BeginDrag(this, EventArgs.Empty);
        }

        private void splitter_SplitterMoved(object sender, SplitterEventArgs e)
        {
            //spliiter removes focus
            Controls[0].Focus();
            //on LostFocus, postprocessing of the sizing happens
            if (bMoving)
            {
                // EndDrag is raised only when a matching BeginDrag was raised.
                bMoving = false;
                if (EndDrag != null)
                    EndDrag(this, EventArgs.Empty);
            }
        }

        public bool ShowBottom
        {
            get { return bShowBottom; }
            set
            {
                if (bShowBottom == value) return;
                bShowBottom = value;
                // Suspending layout applies both visibility changes in a single layout pass.
                SuspendLayout();
                //assume that the 2nd item of Controls is the CustomSplitter and third is the "Normal Values" panel
                //it would be better to store some references
                splitter.Visible = bShowBottom;
                Controls[2].Visible = bShowBottom;
                ResumeLayout();
            }
        }

        #region IPrintable Members

        public Size PixelSize
        {
            get { return ClientSize; }
        }

        public void Print(Graphics printGfx, Rectangle printRect)
        {
            // Maps each child's bounds from the client area into the print rectangle in
            // proportion.
            ProportionalPrintLayout pp = new ProportionalPrintLayout(ClientRectangle, printRect);
            foreach (Control c in Controls)
            {
                IPrintable printable = c as IPrintable;
                if (printable != null)
                {
                    Rectangle cPrintRect = pp.GetRectangle(c.Bounds);
                    printable.Print(printGfx, cPrintRect);
                }
                // When the bottom is hidden, the loop stops after the first control, so only the
                // top control is printed.
                if (!ShowBottom) break;
            }
        }

        #endregion

        public event System.EventHandler BeginDrag;
        public event System.EventHandler EndDrag;
    }
    class CustomSplitter : Splitter
    {
        Color borderColor;
        public CustomSplitter()
        {
            ColorDetails c = new ColorDetails();
            c.Style = VisualStyle.IDE2005;
            // Takes the dark base color of the IDE2005 visual style for the border line.
            borderColor = c.DarkBaseColor;
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (Pen p = new Pen(borderColor, 0f))
            {
                // A pen width of 0 draws a one-pixel line along the bottom edge.
                e.Graphics.DrawLine(p, 0, Height - 1, Width - 1, Height - 1);
            }
        }
    }
}
