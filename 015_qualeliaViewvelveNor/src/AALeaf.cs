/*
 * Wraps one hosted control for a tile of the layout tree: a plain container control holds it inset
 * by 2 pixels, draws its border and selection corners, and carries a small picture box in the
 * top-left corner. The box appears when the pointer enters that corner and hides after a timeout
 * or when the pointer leaves. Dragging the box starts a leaf drag, and double-clicking it asks the
 * tree to toggle maximizing. Mouse presses anywhere in the hosted control, including controls
 * nested or added later, are turned into selection changes on the tree. During a drag from the
 * same tree, a side picker lets the user drop another leaf onto one side of this one.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using qualelia.View.Utility;

namespace qualelia.View.velveNor
{
    class AALeaf : AANode
    {
        #region Member Variables

        // private -> access via properties
        private Control child;
        /// <summary>
        /// Parent of the hosted control and of dragMaxBox; its Bounds are the leaf's Bounds.
        /// </summary>
        private Control container;
        /// <summary>
        /// The group currently holding this leaf; groups set it when adding, inserting or moving
        /// the leaf.
        /// </summary>
        private AAGroup group;
        private AATreeControl tree;

        /// <summary>
        /// Hides the corner box 1.5 seconds after the pointer last reached it, unless a press on
        /// the box is in progress.
        /// </summary>
        private Timer dragTimer;
        private PictureBox dragMaxBox;

        private LeafSidePicker sidePicker;
       
        private Timer flashTimer;
        private bool flashing;
        /// <summary>
        /// True from a left press on the corner box until release, a drag start, a double click or
        /// the hide timeout.
        /// </summary>
        private bool bDragMaxDown;
        /// <summary>
        /// Press point in the box's own coordinates, compared against later moves to detect a drag.
        /// </summary>
        private Point dragMaxDown;
        private bool maximized;
        /// <summary>
        /// Set once the timer has hidden the box; the pointer must leave the corner region before
        /// the box can appear again, so it does not pop straight back up.
        /// </summary>
        private bool mustLeaveDragRect;
        private bool selected;
        /// <summary>
        /// Length in pixels of each arm of the selection brackets drawn at the corners.
        /// </summary>
        public const int SelectLength = 40;

        /// <summary>
        /// Original AllowDrop value of each control in the hosted subtree, saved while drops are
        /// prohibited.
        /// </summary>
        private Dictionary<Control, bool> allowDropList = new Dictionary<Control, bool>();

        public const int SPACE = 2;
        #endregion

        #region Constructors / Destructors

        public AALeaf(Control child, AAGroup group, AATreeControl tree)
        {
            this.tree = tree;
            this.group = group;
            this.child = child;

            // create the container control
            container = new Control();
            container.AllowDrop = false;
            if (tree != null)
                container.BackColor = tree.BackColor;
            container.Paint += new PaintEventHandler(container_Paint);
            container.DragLeave += new EventHandler(container_DragLeave);
            container.MouseLeave += new EventHandler(container_MouseLeave);
            container.DragEnter += new DragEventHandler(container_DragEnter);


            // create move box for the rectangle
            this.dragMaxBox = new PictureBox();
            this.dragMaxBox.Visible = false;
            this.dragMaxBox.Image = Properties.Resources.img_resize;
            this.dragMaxBox.SizeMode = PictureBoxSizeMode.AutoSize;
            this.dragMaxBox.Location = new Point(4, 4);
            this.dragMaxBox.MouseUp += new MouseEventHandler(dragMax_MouseUp);
            this.dragMaxBox.MouseEnter += new EventHandler(dragMax_MouseEnter);
            this.dragMaxBox.DoubleClick += new EventHandler(dragMax_DoubleClick);
            this.dragMaxBox.MouseDown += new MouseEventHandler(dragMax_MouseDown);
            this.dragMaxBox.MouseMove += new MouseEventHandler(dragMax_MouseMove);

            // create timer for the visibility of the move box
            this.dragTimer = new Timer();
            this.dragTimer.Interval = 1500;
            this.dragTimer.Tick += new EventHandler(dragTimer_Tick);

            container.Controls.Add(this.dragMaxBox);

            // The picker receives this leaf, and SidePickerDrop passes the chosen side on to the
            // tree.
            this.sidePicker = new LeafSidePicker(this);

            this.flashTimer = new Timer();
            this.flashTimer.Interval = 300;
            this.flashTimer.Tick += new EventHandler(flashTimer_Tick);

            if (child != null)
            {
                // track pointer going over the embedded control
                child.MouseDown += new MouseEventHandler(OnChildMouseDown);
                child.MouseMove += new MouseEventHandler(OnChildMouseMove);

                container.Controls.Add(child);
                // The hosted control gets mouse handlers directly above, while Monitor covers its
                // descendants and any controls added later.
                Monitor(child, true);
            }
        }

        public override void Dispose()
        {
            if (child != null)
            {
                // remove mouseevents on any embedded controls 
                child.MouseDown -= new MouseEventHandler(OnChildMouseDown);
                child.MouseMove -= new MouseEventHandler(OnChildMouseMove);
                Monitor(child, false);
                // detach the embedded control
                container.Controls.Remove(child);
            }


            this.dragMaxBox.Dispose();
            this.dragTimer.Dispose();
            this.flashTimer.Dispose();
            container.Dispose();
            child = null;
        }
        #endregion

        public Control Container
        {
            get
            {
                return this.container;
            }
        }

        #region Control Events

        /// <summary>
        /// Shows the side picker only for a leaf dragged from the same tree, and never for a leaf
        /// dragged onto itself.
        /// </summary>
        void container_DragEnter(object sender, DragEventArgs e)
        {
            AALeaf leaf = e.Data.GetData(typeof(AALeaf)) as AALeaf;
            if (leaf != null)
            {
                if (leaf.tree == tree && leaf != this)
                {
                    this.sidePicker.Visible = true;
                }
            }
        }

        void container_DragLeave(object sender, EventArgs e)
        {
            // DragLeave is raised also when the pointer moves onto a child control, so the picker
            // is hidden only once the cursor is really outside the container.
            if (!container.ClientRectangle.Contains(container.PointToClient(Cursor.Position)))
            {
                this.sidePicker.Visible = false;
            }
        }

        /// <summary>
        /// Repeated calls restart the 300 ms timer, which extends the flash instead of stacking it.
        /// Update paints at once so the flash shows even while the caller keeps the UI thread busy.
        /// </summary>
        public void DoFlash()
        {
            if (!flashing)
            {
                flashing = true;

                container.Invalidate();
                container.Update();
            }

            flashTimer.Stop();
            flashTimer.Start();
        }

        void flashTimer_Tick(object sender, EventArgs e)
        {
            flashing = false;
            container.Invalidate();
        }

        void container_Paint(object sender, PaintEventArgs e)
        {
            if (this.child != null)
            {
                // Uses tree pens, so a leaf with a control must have a tree. With the child at
                // (2,2,96,56), the border is drawn from (1,1) with size 97x57.
                e.Graphics.DrawRectangle(tree.BorderPen, new Rectangle(child.Bounds.X - 1, child.Bounds.Y - 1, child.Bounds.Width + 1, child.Bounds.Height + 1));
                if (this.tree.ShowSelection && this.selected)
                {
                    // draw colored border
                    Pen p = this.flashing ? this.tree.FlashPen : this.tree.ForePen;
                    // The brackets sit 2 pixels outside the child. Each of the eight lines starts
                    // at a corner of r and runs SelectLength along one edge. Example: r =
                    // (0,0,98,58) gives arms from (0,0) to (0,40) and from (0,0) to (40,0), and so
                    // on.
                    Rectangle r = new Rectangle(child.Bounds.X - 2, child.Bounds.Y - 2, child.Bounds.Width + 2, child.Bounds.Height + 2);
                    e.Graphics.DrawLine(p, r.X, r.Y, r.X, r.Y + SelectLength);
                    e.Graphics.DrawLine(p, r.X, r.Bottom, r.X, r.Bottom - SelectLength);
                    e.Graphics.DrawLine(p, r.Right, r.Y, r.Right, r.Y + SelectLength);
                    e.Graphics.DrawLine(p, r.Right, r.Bottom, r.Right, r.Bottom - SelectLength);

                    e.Graphics.DrawLine(p, r.X, r.Y, r.X + SelectLength, r.Y);
                    e.Graphics.DrawLine(p, r.Right, r.Y, r.Right - SelectLength, r.Y);
                    e.Graphics.DrawLine(p, r.X, r.Bottom, r.X + SelectLength, r.Bottom);
                    e.Graphics.DrawLine(p, r.Right, r.Bottom, r.Right - SelectLength, r.Bottom);
                }
            }
        }

        void container_MouseLeave(object sender, EventArgs e)
        {
            if (this.dragMaxBox.Visible)
            {
                // While maximized the box stays visible so the leaf can be restored.
                this.dragMaxBox.Visible = this.maximized;
            }
        }
        #endregion

        public void DragStart()
        {
            this.sidePicker.Visible = false;
        }

        public void DragEnd()
        {
            this.dragMaxBox.Visible = false;
            this.sidePicker.Visible = false;
        }
 

        /// <summary>
        /// Records children before their parent, depth first. Dictionary.Add throws on a control
        /// already present, which is why the public overload clears the list first.
        /// </summary>
        private void ProhibitChildDrop(Control control)
        {
            if (control.HasChildren)
            {
                foreach (Control c in control.Controls)
                {
                    ProhibitChildDrop(c);
                }
            }
            allowDropList.Add(control, control.AllowDrop);
            control.AllowDrop = false;
        }

        /// <summary>
        /// Restores only controls recorded by the last prohibit; controls added since then keep
        /// their current AllowDrop.
        /// </summary>
        private void RestoreChildDrop(Control control)
        {
            if (control.HasChildren)
            {
                foreach (Control c in control.Controls)
                {
                    RestoreChildDrop(c);
                }
            }
            bool val;
            if (allowDropList.TryGetValue(control, out val))
            {
                control.AllowDrop = val;
            }
        }

        public override void ProhibitChildDrop()
        {
            allowDropList.Clear();
            if (child != null)
            {
                ProhibitChildDrop(child);
            }
        }

        public override void RestoreChildDrop()
        {
            if (child != null)
            {
                RestoreChildDrop(child);
            }
        }

        public void SidePickerDrop(Side side)
        {
            this.tree.SidePickerDrop(this, side);
        }

        #region DragMax Events

        void dragMax_MouseEnter(object sender, EventArgs e)
        {
            dragTimer.Stop();
            // Restarting keeps the box visible for a full 1.5 seconds from the moment the pointer
            // reaches it.
            dragTimer.Start();
        }

        void dragMax_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // The timer is stopped so the box cannot vanish while the button is held.
                dragTimer.Stop();
                bDragMaxDown = true;
                dragMaxDown = e.Location;
            }
        }

        void dragMax_MouseUp(object sender, MouseEventArgs e)
        {
            if (dragMaxBox.ClientRectangle.Contains(e.Location))
            {
                // The hide countdown restarts only when the release happens over the box.
                this.dragTimer.Start();
            }
            bDragMaxDown = false;
        }

        void dragMax_MouseMove(object sender, MouseEventArgs e)
        {
            if (bDragMaxDown)
            {
                // The drag starts only after the pointer moves more than 5 pixels on either axis.
                // Example: a press at (10,10) and a move to (16,10) give 6 > 5.
                if (Math.Abs(e.X - dragMaxDown.X) > 5 || Math.Abs(e.Y - dragMaxDown.Y) > 5)
                {
                    this.dragTimer.Stop();
                    bDragMaxDown = false;
                    if (tree.AllowLeafDrag)
                    {
                        tree.LeafDragStart(this);
                    }
                }
            }
        }

        void dragMax_DoubleClick(object sender, EventArgs e)
        {
            // In WinForms the second press of a double click raises MouseDown before DoubleClick,
            // so bDragMaxDown is set here on a real double click.
            if (bDragMaxDown)
            {
                this.dragTimer.Stop();
                bDragMaxDown = false;
                if (tree.AllowMinMaximize)
                {
                    tree.MinMaximize(this);
                    this.dragTimer.Stop();
                    mustLeaveDragRect = false;
                    // maximized is read after MinMaximize returns, so any change made during that
                    // call decides whether the box stays shown.
                    dragMaxBox.Visible = maximized;
                }
            }
        }

        void dragTimer_Tick(object sender, EventArgs e)
        {
            this.dragTimer.Stop();
            bDragMaxDown = false;
            this.dragMaxBox.Visible = false;
            mustLeaveDragRect = true;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Swaps the box image to show whether the next double click would restore or maximize.
        /// </summary>
        public bool Maximized
        {
            set
            {
                this.maximized = value;
                if (value)
                {
                    this.dragMaxBox.Image = Properties.Resources.img_minimize;
                }
                else
                {
                    this.dragMaxBox.Image = Properties.Resources.img_resize;
                }
            }
        }

        /// <summary>
        /// Monitors the control for children.
        /// </summary>
        /// <param name="control">The new control</param>
        /// <param name="activate">whether or not watching is beeing commenced or paused</param>
        private void Monitor(Control control, bool activate)
        {
            // Hooks or unhooks ControlAdded and ControlRemoved on control and every descendant, so
            // later changes in the hosted subtree are tracked. Mouse handlers go only on
            // descendants; the control passed in gets them from its caller, either the
            // constructor, the Child setter or OnChildControlAdded.
            if (activate)
            {
                control.ControlAdded += new ControlEventHandler(OnChildControlAdded);
                control.ControlRemoved += new ControlEventHandler(OnChildControlRemoved);
            }
            else
            {
                control.ControlAdded -= new ControlEventHandler(OnChildControlAdded);
                control.ControlRemoved -= new ControlEventHandler(OnChildControlRemoved);
            }
            foreach (Control c in control.Controls)
            {
                if (activate)
                {
                    c.MouseDown += new MouseEventHandler(OnChildMouseDown);
                    c.MouseMove += new MouseEventHandler(OnChildMouseMove);
                }
                else
                {
                    c.MouseDown -= new MouseEventHandler(OnChildMouseDown);
                    c.MouseMove -= new MouseEventHandler(OnChildMouseMove);
                }
                Monitor(c, activate);
            }
        }
        /// <summary>
        /// A control added anywhere below the hosted control gets the same selection and corner
        /// tracking, including its own descendants.
        /// </summary>
        public void OnChildControlAdded(object sender, ControlEventArgs e)
        {
            e.Control.MouseDown += new MouseEventHandler(OnChildMouseDown);
            e.Control.MouseMove += new MouseEventHandler(OnChildMouseMove);
            Monitor(e.Control, true);
        }
        public void OnChildControlRemoved(object sender, ControlEventArgs e)
        {
            e.Control.MouseDown -= new MouseEventHandler(OnChildMouseDown);
            e.Control.MouseMove -= new MouseEventHandler(OnChildMouseMove);
            Monitor(e.Control, false);
        }

        private void OnChildMouseDown(object sender, MouseEventArgs e)
        {
            // With ForcedSelectAll set, clicks do not change the selection. Shift or Ctrl toggles
            // this leaf; a plain left click makes it the single selection.
            if (e.Button == MouseButtons.Left && !tree.ForcedSelectAll)
            {
                if ((Control.ModifierKeys & (Keys.Shift | Keys.Control)) != 0)
                {
                    tree.ChangeSelection(this);
                }
                else
                {
                    tree.SetSelection(this);
                }
            }
        }

        private void OnChildMouseMove(object sender, MouseEventArgs e)
        {
            Control src = sender as Control;
            if (src != null)
            {
                // The pointer is converted through screen coordinates because the sender may be
                // nested at any depth inside the container.
                Point p = container.PointToClient(src.PointToScreen(e.Location));
                if (this.dragMaxBox.Visible || mustLeaveDragRect)
                {
                    //check if mouse leaves toolbar rect
                    if (p.X > dragMaxBox.Width + 8 // 8->4 as rightmargin+x-Value of dragMaxBox, 2*left margin
                        || p.Y > dragMaxBox.Height + 8) // 8->Height
                    {
                        dragMaxBox.Visible = this.maximized;
                        mustLeaveDragRect = false;
                    }
                }
                else if (!mustLeaveDragRect)
                {
                    //check if mouse is in the leftupper edge of leaf
                    if (p.X <= dragMaxBox.Width + 8
                        && p.Y <= dragMaxBox.Height + 8)
                    {
                        // only show minmax button on leaf if we are allowed to do so
                        dragMaxBox.Visible = (this.tree.AllowLeafDrag || this.tree.AllowMinMaximize);
                    }
                }
            }
        }
        public AATreeControl Tree
        {
            set
            {
                tree = value;
            }
        }

        public Control Child
        {
            get
            {
                return child;
            }
            set
            {
                // Only the first control is accepted; later assignments are ignored while a
                // control is attached, and null is ignored too.
                if (child == null && value != null)
                {
                    child = value;
                    // track pointer going over the embedded control
                    child.MouseDown += new MouseEventHandler(OnChildMouseDown);
                    child.MouseMove += new MouseEventHandler(OnChildMouseMove);

                    container.Controls.Add(child);
                    Monitor(child, true);
                }
            }
        }

        public AAGroup ParentGroup
        {
            get
            {
                return group;
            }
            set
            {
                group = value;
            }
        }

        public override Rectangle Bounds
        {
            get
            {
                return container.Bounds;
            }
            set
            {
                container.Bounds = value;
                container.Invalidate(false);

                if (child != null)
                {
                    // The hosted control is inset 2 pixels on each side; a container of 100x60
                    // gives child bounds (2,2,96,56).
                    child.Bounds = new Rectangle(2, 2, container.Width - 4, container.Height - 4);
                }
                // The picker is centred in container coordinates.
                sidePicker.Center = new Point(value.Width / 2, value.Height / 2);
            }
        }

        public bool Selected
        {
            get
            {
                return selected;
            }
            set
            {
                if (value != this.selected)
                {
                    this.selected = value;
                    if (tree.ShowSelection) container.Invalidate(false);
                    container.Invalidate();
                }
            }
        }

        #endregion

        public override void GetOrderedControls(List<Control> list)
        {
            // Adds null when no control is hosted.
            list.Add(child);
        }

        public void ChildToBack()
        {
            if (this.child != null)
            {
                child.SendToBack();
            }
        }

        public bool ShowSidePicker
        {
            set
            {
                sidePicker.Visible = value;
            }
        }

        public bool IsDescendantOf(AATreeControl tree)
        {
            return this.tree == tree;
        }

        public override string ToString()
        {
            return "[l: " + GetHashCode() + "(g:" + ParentGroup.ToString2() + ")]";
        }

        public override void SaveToXml(XmlTextWriter xmlOut)
        {
            // save this node element
            xmlOut.WriteStartElement("AANode");
            xmlOut.WriteAttributeString("Type", "Leaf");
            // Only the selection state is written; LoadNodesFromXml reads it back with false as
            // the default.
            XmlHelper.AddElement(xmlOut, "Selected", Selected);
            xmlOut.WriteEndElement(); // end AANode

            // no support for controlling the components
            // right now. we can reconstruct the controls   
            // if we have the needed information.
        }

        public override bool GetLocation(Control c, List<int> nrList)
        {
            // Only the hosted control itself matches, not controls nested inside it.
            return (c == this.child);
        }
    }
}
