/*
 * Draws a header strip for one graph, holding a close button and two raised grip lines, and lets
 * the user drag the graph to another manager. DoLayout places the button and lines by the
 * manager's orientation, and OnPaint draws them, so the lines stay empty until DoLayout runs. A
 * left press selects the graph and records the point, and a move of more than five pixels while
 * the manager is unlocked starts a Move drag. The close button removes the graph while real-time
 * updates are suspended.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using qualelia.View.Utility;

namespace qualelia.View.GraphMan
{
    public class Gripper : CustomPrintControlChild
    {
        const int lineWidth = 3;
		public Graph graph = null;
		
        private Button closeButton;
        Rectangle rectLine1;
        Rectangle rectLine2;

        protected bool bMouseDown = false;
        protected Point mouseDownPoint = new Point(0,0);

        public Gripper(Graph graph) : base(graph.manager)
		{
			this.graph = graph;
			
			// Turn off default UserControl first-draw and flicker
			this.SetStyle(
				ControlStyles.UserPaint 
				| ControlStyles.ResizeRedraw
				| ControlStyles.AllPaintingInWmPaint 
				| ControlStyles.DoubleBuffer, true);

			// Create close button
			closeButton = new Button();
            closeButton.UseVisualStyleBackColor = true;

            closeButton.Image = qualelia.View.GraphMan.GdiResources.close.Images[0];
            closeButton.ImageAlign = ContentAlignment.BottomRight;
			
			int nHeader = graph.manager.HeaderSize;
			// The button is two pixels smaller than the header, so placed at (1,1) it leaves a
			// one-pixel margin.
			closeButton.Size = new Size(nHeader-2, nHeader-2);

			closeButton.Click += new EventHandler(closeButton_Click);

			this.Parent = graph.manager;
			this.Controls.Add(closeButton);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.Parent = null;
				this.graph = null;
			}
			base.Dispose(disposing);
		}

        public bool Selected
        {
            get { return graph.Selected; }
        }

        public void DoLayout()
        {
            DoLayout(closeButton.Size);
        }

        protected void DoLayout(Size buttonSize)
        {
            if (graph.manager.IsLayoutHorizontal)
            {
                closeButton.Location = new System.Drawing.Point(1, 1);
                // Horizontal layout puts the grip as two vertical lines centred below the button;
                // for an 18x18 button at (1,1), rectLine1.X is 1+9-1-3 = 6, Y is 1+18+4 = 23, and
                // rectLine2.X is 6+3+2 = 11.
                rectLine1 = new Rectangle(closeButton.Left + buttonSize.Width / 2 - 1 - lineWidth, closeButton.Top + buttonSize.Height + 4, lineWidth, Height - (closeButton.Top + buttonSize.Height) - 6);
                rectLine2 = new Rectangle(rectLine1.Right + 2, rectLine1.Top, lineWidth, rectLine1.Height);
            }
            else
            {
                closeButton.Location = new System.Drawing.Point(Width - 1 - buttonSize.Width, 1);
                // Vertical layout puts the button at the top right and two horizontal lines to its
                // left, ending six pixels before the button, with rectLine2 one line width below
                // rectLine1.
                rectLine1 = new Rectangle(2, closeButton.Top + buttonSize.Height / 2 - 1 - 3, closeButton.Left - 6, lineWidth);
                rectLine2 = new Rectangle(rectLine1.Left, rectLine1.Bottom + lineWidth, rectLine1.Width, lineWidth);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            GdiResources Gdi = graph.gdi;
            // Paint background
            e.Graphics.FillRectangle(Gdi.brushBackground, e.ClipRectangle);

            Color clrLine1 = SystemColors.ControlDarkDark;
            // A selected graph gets black shadow edges instead of the dark system colour.
            if (Selected)
                clrLine1 = Color.Black;
            
            // Paint lines
            Draw3dRect(e.Graphics, rectLine1.X, rectLine1.Y, rectLine1.Width, rectLine1.Height, SystemColors.ControlLightLight, clrLine1);
            Draw3dRect(e.Graphics, rectLine2.X, rectLine2.Y, rectLine2.Width, rectLine2.Height, SystemColors.ControlLightLight, clrLine1);
            base.OnPaint(e);
        }

        /// <summary>
        /// Top and left edges get clrTopLeft, then right and bottom edges get clrBottomRight at
        /// full length, so they overwrite the shared corners.
        /// </summary>
        private void Draw3dRect(Graphics g, int x, int y, int width, int height, Color clrTopLeft, Color clrBottomRight)
        {
            Brush topLeftBrush = new SolidBrush(clrTopLeft);
            Brush bottomRightBrush = new SolidBrush(clrBottomRight);

            g.FillRectangle(topLeftBrush, x, y, width - 1, 1);
            g.FillRectangle(topLeftBrush, x, y, 1, height - 1);
            g.FillRectangle(bottomRightBrush, x + width - 1, y, 1, height);
            g.FillRectangle(bottomRightBrush, x, y + height - 1, width, 1);

            topLeftBrush.Dispose();
            bottomRightBrush.Dispose();
        }
		
		
		private void closeButton_Click(object sender, EventArgs e)
		{
			GraphManager gr = graph.manager;
			
			// A locked manager ignores the close request.
			if (gr.Locked) return;

			// Real-time updates stay suspended across removal and relayout, and resume afterwards.
			gr.SuspendRealTime();
			gr.RemoveGraph(graph, true);
            gr.DoLayout();

			gr.ResumeRealTime();
		}

		
		//-------------------------------- Drag and Drop ------------------------------------
        protected override void OnMouseDown(MouseEventArgs e)
        {
			base.OnMouseDown (e);

			// Only the left button selects the graph and arms a drag.
			if (e.Button != MouseButtons.Left) return;
			
			this.bMouseDown = true;
			this.mouseDownPoint = new Point(e.X, e.Y);
			
			graph.manager.SelectGraph(this.graph);
        }

		protected override void OnMouseMove (MouseEventArgs e)
		{
			base.OnMouseMove (e);
			
		    if (!graph.manager.Locked && bMouseDown) // If manager is not locked then drag'n'drop
			{
			    // Check to see if the raw mouse move exceeds the drag width/height threshold
			    int dragWidthThreshold = Math.Abs(e.X - mouseDownPoint.X);
			    int dragHeightThreshold = Math.Abs(e.Y - mouseDownPoint.Y);

			    // The drag starts once the pointer moves more than five pixels from the press
			    // point on either axis.
			    if (dragWidthThreshold > 5 || dragHeightThreshold > 5)
			    {
			        GraphManager manFrom = graph.manager;
			        manFrom.OnBeginDrag();

			        graph.ShowFrame = true;
			        GraphManDragObject dragobj = new GraphManDragObject(graph, manFrom.ViewHost);
			        // DoDragDrop returns only after the drop ends; clearing bMouseDown afterwards
			        // stops the next move from starting a second drag.
			        DoDragDrop(dragobj, DragDropEffects.Move);
			        bMouseDown = false;
			        manFrom.OnEndDrag();

			        GraphManager manTo = dragobj.CurrentGraphManager;

			        // Only the source manager is laid out again here, and only when the drag
			        // object reports a different manager.
			        if (manFrom != manTo) //the graph was moved out of oldHost into newHost
			        {
			            manFrom.DoLayout();
			        }
			    }
			}
			else
			{
			    // With no drag armed or with the manager locked, the cursor is reset to the arrow.
			    Cursor = Cursors.Arrow; // No drag'n'drop 
			}
        }

		protected override void OnMouseUp (MouseEventArgs e)
		{
			base.OnMouseUp (e);
			
			bMouseDown = false;
		}
    }
}
