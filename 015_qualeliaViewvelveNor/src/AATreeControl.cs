/*
 * Lays out child controls as leaves of a split tree of AAGroup and AALeaf nodes, where each group
 * divides its area horizontally or vertically at separators. Users can drag a leaf to another
 * side, resize at a separator, maximize one leaf, and select leaves; the tree can also be saved to
 * and loaded from XML and printed. The shared state is root plus the flat lists leafs and groups.
 * Each change to the tree repairs the tree first, then rebuilds groups from root, because mouse
 * hit-testing over separators walks that list. A side-picker drop outside a leaf drag only records
 * side and destination and raises ExternalSideDrop; Insert later places a control using those
 * recorded values. Maximize keeps the full tree in realRoot and swaps in a one-leaf root until
 * Minimize puts the full tree back.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using qualelia.Client.View;
using qualelia.View.Utility;
using qualelia.View.velveNor.Properties;

namespace qualelia.View.velveNor
{
    internal class AATreeControl : Control, IPrintable
    {

        #region COMMON


        /// <summary>
        /// Root starts as an empty horizontal group and is the only entry in groups; the separator
        /// control stays hidden until hovering over a separator pops it up.
        /// </summary>
        public AATreeControl() : base()
        {
            AllowDrop = true;
            showSelection = true;
            allowLeafDrag = true;
            allowLeafResize = true;
            allowMinMaximize = true;

            // The base property is written directly because the overridden ForeColor setter reads
            // forePen.Color, and forePen is still null at this point.
            base.ForeColor = Color.FromArgb(255, 255, 0);
            forePen = new Pen(ForeColor, 2.5f);
            borderPen = new Pen(Color.Gray);
            flashPen = new Pen(Color.FromArgb(255, 185, 0), 2.5f);

            root = new AAGroup(Align.Horizontal);

            rootPicker = new RootSidePicker( this );

            sepControl = new SeparatorControl();
            sepControl.BackColor = Color.AliceBlue;
            sepControl.ForeColor = Color.Gainsboro;
            sepControl.Visible = false;
            Controls.Add(sepControl);

            groups = new List<AAGroup>();
            groups.Add(root);
            leafs = new List<AALeaf>();
            selectedLeafs = new List<AALeaf>();
            selectedControls = new List<Control>();

            printSettings = new PrintSettings();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            forePen.Dispose();
            borderPen.Dispose();
            flashPen.Dispose();

            //if we have children, we must handle disposing all kids.
            root.Dispose();

        }



        /// <summary>
        /// Left and Right give Horizontal; every other value, including Top, Bottom and None, gives
        /// Vertical.
        /// </summary>
        public static Align GetAlign(Side side)
        {
            switch (side)
            {
                case Side.Left:
                case Side.Right:
                    return Align.Horizontal;
                default:
                    return Align.Vertical;
            }
        }

        /// <summary>
        /// Only Left and Top insert before the reference node; Right, Bottom and None all return
        /// false.
        /// </summary>
        public static bool InsertsBefore(Side side)
        {
            if (side == Side.Left || side == Side.Top)
                return true;
            else
                return false;
        }

        #endregion
        
        #region PROPERTIES

        public AAGroup Root
        {
            get { return root; }
            // Removes every current leaf container, empties the lists and the selection, then
            // fills leafs and groups from the new tree and adds the new containers; no
            // SelectionChanged event is raised.
            set
            {
                foreach (AALeaf child in leafs)
                    Controls.Remove(child.Container);
                leafs.Clear();
                groups.Clear();

                selectedLeafs.Clear();
                selectedControls.Clear();

                root = value ;
                root.AddSubLeafsTo( leafs );
                root.AddSubGroupsTo( groups );
                
                foreach (AALeaf child in leafs)
                    Controls.Add(child.Container);
            }
        }

        /// <summary>
        /// Write-only; switches the root picker and every leaf's picker together.
        /// </summary>
        public bool ShowSidePickers
        {
            set
            {
                rootPicker.Visible = value;
                foreach (AALeaf child in leafs)
                    child.ShowSidePicker = value;
            }
        }

        public bool ShowRootPicker
        {
            set
            {
                rootPicker.Visible = value;
            }
        }


        public bool AllowLeafResize
        {
            get { return allowLeafResize; }
            set { allowLeafResize = value; }
        }


        public bool AllowLeafDrag
        {
            // Reads false while maximized or with one leaf or none, whatever the stored flag says.
            get { return allowLeafDrag && !Maximized && leafs.Count > 1; }
            set { allowLeafDrag = value; }
        }

        public bool AllowMinMaximize
        {
            // When maximized it stays true (if the flag is set) so the leaf can be restored;
            // otherwise it needs at least two leaves, so a single unmaximized leaf gives false.
            get { return allowMinMaximize && (Maximized || (!Maximized && leafs.Count > 1)); }
            set { allowMinMaximize = value; }
        }

        public bool ShowSelection
        {
            get { return showSelection && !Maximized && leafs.Count > 1; }
            set
            {
                // Compares the effective value before and after, so the control only repaints when
                // the visible result changes, for example not when there is a single leaf.
                bool orig = ShowSelection;
                showSelection = value;
                if (ShowSelection != orig) Invalidate(true);
            }
        }

        public int ChildCount
        {
            get { return leafs.Count; }
        }


        public Pen BorderPen
        {
            get { return borderPen; }
        }
        public Color BorderColor
        {
            get { return borderPen.Color; }
            // The old pen is disposed before being replaced, so callers must not keep a Pen taken
            // from BorderPen across a color change; the separator popup takes the same color.
            set
            {
                if (value != borderPen.Color)
                {
                    borderPen.Dispose();
                    borderPen = new Pen(value, 2.5f);

                    sepControl.ForeColor = value;

                    Invalidate(true);
                }
            }
        }

        public Pen ForePen
        {
            get { return forePen; }
        }
        public override Color ForeColor
        {
            get { return base.ForeColor; }
            set
            {
                // Compared against the pen color; Invalidate(true) also repaints the child
                // containers that draw with this pen.
                if (value != forePen.Color)
                {
                    forePen.Dispose();
                    forePen = new Pen(value, 2.5f);
                    base.ForeColor = value;
                    Invalidate(true);
                }
            }
        }

        public Pen FlashPen
        {
            get { return flashPen; }
        }
        public Color FlashColor
        {
            get { return flashPen.Color; }
            // Only the pen is replaced; no repaint is requested.
            set
            {
                if (value != flashPen.Color)
                {
                    flashPen.Dispose();
                    flashPen = new Pen(value, 2.5f);
                }
            }
        }


        public PrintSettings PrintSettings
        {
            get { return printSettings; }
        }
        
        public List<Control> OrderedControls
        {
            // A new list is built on each read, in the order root.GetOrderedControls produces; the
            // capacity only presizes it to the leaf count.
            get
            {
                List<Control> result = new List<Control>(leafs.Count);
                root.GetOrderedControls(result);
                return result;
            }
        }

        #endregion

        #region LEAF DRAGGING

        protected override void OnDragEnter(DragEventArgs e)
        {
            // An AALeaf payload marks an internal drag; those drags are not passed to base
            // handlers, so outside DragEnter, DragDrop and DragLeave subscribers only see external
            // data.
            leafDrag = (e.Data.GetData(typeof(AALeaf)) != null);
            if (!leafDrag) base.OnDragEnter(e);
        }
        protected override void OnDragDrop(DragEventArgs e)
        {
            if (!leafDrag)
                base.OnDragDrop(e);
        }
        protected override void OnDragLeave(EventArgs e)
        {
            // Base is only called once the cursor is outside this control's screen rectangle, so a
            // DragLeave raised while the cursor is still over the control's area is not passed on.
            if (!leafDrag)
                if (!RectangleToScreen(ClientRectangle).Contains(Cursor.Position))
                    base.OnDragLeave(e);
        }

        /// <summary>
        /// True while an internal leaf drag runs; SidePickerDrop uses it to choose between moving a
        /// leaf and an external insert.
        /// </summary>
        bool leafDrag;

        /// <summary>
        /// Write-only; sets AllowDrop on every leaf container at once.
        /// </summary>
        private bool AllowContainerDrag
        {
            set
            {
                foreach (AALeaf child in leafs)
                    child.Container.AllowDrop = value;
            }
        }

        /// <summary>
        /// DoDragDrop blocks until the drop completes or is cancelled, so the steps after it undo
        /// the setup in reverse. While it runs, allowLeafDrag is forced false so AllowLeafDrag
        /// reads false, child drops are prohibited, and the containers and root picker accept the
        /// drop. Afterwards the saved flag comes back and dragSource is cleared.
        /// </summary>
        public void LeafDragStart(AALeaf dragSource)
        {
            leafDrag = true;

            this.dragSource = dragSource;

            bool ld = allowLeafDrag;
            allowLeafDrag = false;

            root.ProhibitChildDrop();
            AllowContainerDrag = true;

            rootPicker.Visible = true;
            foreach (AALeaf child in leafs)
                child.DragStart();
            DoDragDrop(dragSource, DragDropEffects.Move);
            rootPicker.Visible = false;
            foreach (AALeaf child in leafs)
                child.DragEnd();

            root.RestoreChildDrop();
            AllowContainerDrag = false;

            leafDrag = false;
            this.dragSource = null;
            allowLeafDrag = ld;
        }

        /// <summary>
        /// During a leaf drag the drop moves the dragged leaf; otherwise it only records the target
        /// for a later Insert.
        /// </summary>
        public void SidePickerDrop( AALeaf dragDestination, Side side )
        {
            if (leafDrag)
            {
                LeafDragEnd(dragDestination, side);
            }
            else
            {
                OnExternalSideDrop(dragDestination, side);
            }
        }

        public void LeafDragEnd( AALeaf dragDestination, Side side )
        {
            // Nothing happens when no drag is active, when the source no longer belongs to this
            // control, or when a leaf is dropped on itself.
            if (dragSource == null || !dragSource.IsDescendantOf(this) || dragSource == dragDestination)
                return;

            SuspendLayout();
            dragSource.ParentGroup.Delete( dragSource );
            
            //here, we can just end up with some empty groups all over. 
            //but we cannot just go deleting all of them in one go, because then
            //all kinds of redundant nodes we would have to re-add.
            //e.g. consider the formation [a [b]]. If you remove a, you
            //are left with [[b]], and then deleting all empty groups gives you a, a formation that has lost its group.
            //...so to avoid this, we just *first* delete empty groups. What remains is a empty group, that has the 
            //same physical location as all those previously deleted groups, but they are of course not deleted 
            //in the binary tree representation.
            root.DeleteEmptyGroups();
            
            // A null destination comes from the root picker, so the leaf is placed at a side of
            // the whole tree.
            AAGroup target = dragDestination == null ? root : dragDestination.ParentGroup;
            AANode dragNode = dragDestination == null ? root : dragDestination;

            // Insert can return a new group that must become the root, such as when the tree grows
            // above the current root; DeleteObsoleteGroups below can likewise return a replacement
            // root.
            AAGroup r = target.Insert(dragSource, dragNode, side );
            if (r != null)
                root = r;
            //now, delete any obsolete groups that may exist in the binary tree representation.
            //make sure the repaired tree is up to date when we start drawing.
            r = root.DeleteObsoleteGroups(true);
            if (r != null)
                root = r;

            ResumeLayout();

            // Only groups is rebuilt; leafs stays the same because the leaf was moved, not added.
            groups.Clear();
            root.AddSubGroupsTo( groups );


            if (LeafMoved != null)
                LeafMoved(this, EventArgs.Empty);
        }

        public event EventHandler LeafMoved;

        public event EventHandler ExternalSideDrop;
        /// <summary>
        /// Stores the side and destination that the next Insert calls use, then notifies
        /// subscribers; the side stays recorded after Insert, and only the destination moves on
        /// there.
        /// </summary>
        public void OnExternalSideDrop(AALeaf destination, Side side)
        {
            this.side = side;
            sideDestination = destination;
            if (ExternalSideDrop != null) ExternalSideDrop(this, EventArgs.Empty);
        }

        public void Insert( Control control )
        {
            // side starts as Side.None, the enum default, until a side drop records one; in that
            // case the control is simply appended at the root.
            if (this.side == Side.None)
            {
                Add(control);
                return;
            }

            SuspendLayout();
            if (Maximized)
                Minimize(true);
            // The leaf is created without a parent group; target.Insert links it into the tree.
            AALeaf lalaaf = new AALeaf( control, null, this );
            leafs.Add(lalaaf);
            Controls.Add(lalaaf.Container);
            AAGroup target = sideDestination == null ? root : sideDestination.ParentGroup;
            AANode dragNode = sideDestination == null ? root : sideDestination;
            AAGroup r = target.Insert( lalaaf, dragNode, side );
            if (r != null)
                root = r;
            //now, delete any obsolete groups that may exist in the binary tree representation.
            //make sure the repaired tree is up to date when we start drawing.
            r = root.DeleteObsoleteGroups(true);
            if (r != null)
                root = r;
            ResumeLayout();

            groups.Clear();
            root.AddSubGroupsTo(groups);

            // With ForcedSelectAll every leaf stays selected; otherwise the new leaf becomes the
            // sole selection.
            if (forcedSelectAll)
                SelectAll();
            else
                SetSelection(lalaaf);
            
            //after first insertion, set destination to the leaf we just inserted,
            //so that subsequent insertions are made relative to this leaf.
            if (sideDestination != null)
                sideDestination = lalaaf;
        }



        #endregion

        #region RESIZING


        /// <summary>
        /// Setting root.Bounds lays out the whole tree; the root picker covers the full client
        /// area.
        /// </summary>
        public void DoResize()
        {
            root.Bounds = ClientRectangle;
            rootPicker.Bounds = ClientRectangle;
        }


        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            DoResize();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Only hovering with no button pressed is handled, so a separator being dragged is not
            // re-detected mid-drag.
            if (AllowLeafResize && (e.Button == MouseButtons.None))
            {
                // Both fields are reset on each move; if no separator is found nothing is popped
                // up, and nothing here hides an earlier popup.
                activeSep = null;
                activeGroup = null;

                
                foreach (AAGroup child in groups)
                {
                    foreach (AASeparator sep in child.Separators)
                        if (sep.Bounds.Contains(e.Location))
                        {
                            activeGroup = child;
                            activeSep = sep;
                            // This break only leaves the inner separator loop; the check below
                            // ends the outer group loop.
                            break;
                        }
                    if (activeSep != null)
                        break;
                }
                if (activeSep != null)
                    sepControl.PopUp(activeSep, activeGroup);
            }
        }

        #endregion

        #region MINMAXIMIZE

        private AAGroup activeGroup;
        private AASeparator activeSep;
        
        /// <summary>
        /// Non-null exactly while a leaf is maximized; Maximized is derived from it.
        /// </summary>
        AAGroup realRoot;

        public bool Maximized
        {
            get { return realRoot != null; }
        }

        public void MinMaximize(AALeaf leaf)
        {
            if (Maximized)
                Minimize(true);
            else
                Maximize(leaf);
        }

        /// <summary>
        /// The full tree moves to realRoot and the other containers are hidden; the leaf becomes
        /// the sole selection and root becomes a group holding only that leaf, sized to the client
        /// area. leafs still lists every leaf.
        /// </summary>
        public void Maximize(AALeaf leaf)
        {
            realRoot = root;
            foreach (AALeaf child in leafs)
                if ( child != leaf)
                    child.Container.Visible = false;
            SetSelection( leaf );
            root = new AAGroup(leaf);
            root.Bounds = ClientRectangle;
            leaf.Maximized = true;
        }

        /// <summary>
        /// Clears the Maximized flag on the selected leaves, which Maximize set to the maximized
        /// leaf alone. With updateBounds false, the restored root's Bounds are not reassigned here.
        /// </summary>
        public void Minimize(bool updateBounds)
        {
            foreach (AALeaf child in selectedLeafs)
                child.Maximized = false;

            foreach (AALeaf child in leafs)
                child.Container.Visible = true;
            
            root = realRoot;

            if(forcedSelectAll)
                SelectAll();

            if (updateBounds)
                root.Bounds = ClientRectangle;
            
            realRoot = null;
        }

        #endregion

        #region ADD/REMOVE
        
        /// <summary>
        /// Any maximize is undone first so the leaf joins the real tree; the leaf is appended
        /// directly to the root group.
        /// </summary>
        public void Add( Control control )
        {
            if (Maximized)
                Minimize(false);

            AALeaf lalaaf = new AALeaf(control, root, this);
            root.Add( lalaaf );

           
            leafs.Add(lalaaf);

            Controls.Add(lalaaf.Container);
            
            if (forcedSelectAll)
                SelectAll();
            else
                SetSelection( lalaaf );
        }

        /// <summary>
        /// Unknown controls are ignored. The tree is repaired in the same order as a drag move:
        /// delete the leaf, delete empty groups, then drop obsolete groups, which may return a new
        /// root. Only after that are groups rebuilt and the container removed and disposed.
        /// </summary>
        public void Remove( Control control )
        {
            AALeaf l = leafs.Find( delegate(AALeaf l1) { return l1.Child == control;});
            if (l != null)
            {
                SuspendLayout();
                if (Maximized)
                    Minimize(true);
                leafs.Remove(l);
                
                l.ParentGroup.Delete(l);
                root.DeleteEmptyGroups();
                AAGroup r = root.DeleteObsoleteGroups(true);
                if (r != null)
                    root = r;

                groups.Clear();
                root.AddSubGroupsTo(groups);

                Controls.Remove(l.Container);
                l.Dispose();
                ResumeLayout();


                selectedControls.Remove(control);
                

                if (forcedSelectAll)
                    SelectAll();
                else
                {
                    // With no leaves left, only the event fires. With one left, it becomes the
                    // selection. Otherwise a selected removed leaf is toggled out: ChangeSelection
                    // sees Selected true and removes it from selectedLeafs; the second removal
                    // from selectedControls finds nothing.
                    if (leafs.Count == 0)
                        FireSelectionChanged();
                    else if (leafs.Count == 1)
                        SetSelection(leafs[0]);
                    else if (selectedLeafs.Contains(l))
                        ChangeSelection(l);

                }

            }
        }

        #endregion

        #region SELECTION

        private List<AALeaf> selectedLeafs;
        private List<Control> selectedControls;
        private Control[] selectedControlArray;

        /// <summary>
        /// The array is cached and only rebuilt after FireSelectionChanged clears it, so callers
        /// get the same instance until the selection next changes.
        /// </summary>
        public Control[] SelectedControls
        {
            get
            {
                if (selectedControlArray == null)
                    selectedControlArray = selectedControls.ToArray();
                return selectedControlArray;
            }
        }

        private bool forcedSelectAll;
        /// <summary>
        /// While true, Add, Insert, Remove and Minimize select all leaves instead of one; setting
        /// false leaves the current selection as it is.
        /// </summary>
        public bool ForcedSelectAll
        {
            get { return forcedSelectAll; }
            set {
                forcedSelectAll = value;
                if (value)
                    SelectAll();
            }
        }

        /// <summary>
        /// The lists are rebuilt from leafs and every leaf is marked selected; no leaf is
        /// deselected first.
        /// </summary>
        private void SelectAll()
        {
            selectedLeafs.Clear();
            selectedControls.Clear();
            
            foreach (AALeaf child in leafs)
            {
                child.Selected = true;
                selectedLeafs.Add(child);
                selectedControls.Add(child.Child);
            }
            FireSelectionChanged();
        }

        public void SetSelection( AALeaf leaf )
        {
            // Skipping an unchanged single selection avoids a redundant SelectionChanged event.
            if (selectedLeafs.Count == 1 && selectedLeafs[0] == leaf) 
                return;

            // The target leaf is not deselected here, so its Selected flag is never toggled off
            // and back on; passing null clears the selection.
            foreach (AALeaf l in selectedLeafs)
                 if (l != leaf)
                    l.Selected = false;

            selectedLeafs.Clear();
            
            selectedControls.Clear();
            if (leaf != null)
            {
                leaf.Selected = true;
                selectedLeafs.Add(leaf);
                selectedControls.Add(leaf.Child);
            }
            FireSelectionChanged();
        }

        public void ChangeSelection( AALeaf leaf )
        {
            // Toggling is ignored while maximized or with one leaf, the same conditions under
            // which ShowSelection reads false.
            if (!Maximized && leafs.Count > 1)
            {
                if (leaf.Selected)
                {
                    selectedLeafs.Remove(leaf);
                    selectedControls.Remove(leaf.Child);
                }
                else
                {
                    selectedLeafs.Add(leaf);
                    selectedControls.Add(leaf.Child);
                }

                leaf.Selected = !leaf.Selected;
                FireSelectionChanged();
            }
        }

        public event EventHandler SelectionChanged;

        private void FireSelectionChanged()
        {
            // The cache is cleared before raising the event so handlers reading SelectedControls
            // get the new selection.
            selectedControlArray = null;
            if (SelectionChanged != null)
                SelectionChanged(this, new EventArgs());
        }



        public void FlashSelection()
        {
            foreach (AALeaf leaf in selectedLeafs)
                leaf.DoFlash();
        }

        #endregion

        #region SAVE / LOAD

        /// <summary>
        /// Any maximize is undone first so the full tree is written rather than the one-leaf group;
        /// the element holds the forceSelectAll flag, the root node and the print settings.
        /// </summary>
        public void SaveToXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("AATree");
            if(Maximized)
                Minimize(false);
            XmlHelper.AddElement(xmlOut, "forceSelectAll", forcedSelectAll );
            root.SaveToXml(xmlOut);
            printSettings.SaveToXml(xmlOut);

            xmlOut.WriteEndElement();
        }



        /// <summary>
        /// The index path that root.GetLocation fills is joined with slashes, e.g. [0, 2, 1] gives
        /// "0/2/1"; an empty path gives "".
        /// </summary>
        public string GetLocation(Control c)
        {
            List<int> location = new List<int>();
            root.GetLocation( c, location );
            string l = "";
            foreach (int i in location)
                l += i.ToString() + "/";
            if (l.EndsWith("/"))
                l = l.Substring(0, l.Length - 1);
            return l;
            
        }

        /// <summary>
        /// Reverses GetLocation: "0/2/1" yields 0, then 2 from "2/1", and the final "1" after the
        /// loop. A leading '/' stops the loop at once and the whole remainder goes to int.Parse,
        /// which throws; an empty string passes an empty path.
        /// </summary>
        public AALeaf GetLeafAt(string location)
        {
            List<int> l = new List<int>();
            int i;
            while ( (i = location.IndexOf('/'))>0)
            {
                l.Add(int.Parse(location.Substring(0, i)));
                location=location.Remove(0, i+1);
            }
            if (location.Length > 0)
                l.Add(int.Parse(location));
            return root.GetLeaf(l);
        }

 
        public void LoadFromXml(XmlNode xmlIn)
        {
            // Without an AATree element, tree is null and loading fails with an exception.
            XmlNode tree = xmlIn.SelectSingleNode("descendant::AATree");
            forcedSelectAll = XmlHelper.LoadElementBool(tree, "forceSelectAll");
            XmlNode group = tree.SelectSingleNode("child::AANode");
            // The tree is only rebuilt when the first child node is a group; a missing Align
            // attribute defaults to Horizontal, and separator positions are parsed with
            // XmlHelper.NumberFormat.
            if (group != null && group.Attributes["Type"].Value == "Group")
            {
                XmlNode align = group.Attributes["Align"];
                root = new AAGroup(align == null ? Align.Horizontal : (Align)int.Parse(align.Value));
                XmlNodeList seps = group.SelectNodes("child::AASeparator");
                foreach (XmlNode sepNode in seps)
                    root.Separators.Add(new AASeparator((float)double.Parse(sepNode.InnerText, XmlHelper.NumberFormat)));
                root.LoadNodesFromXml(group.SelectSingleNode("child::AANodes"), this);
                groups.Clear();
                root.AddSubGroupsTo(groups);

                leafs.Clear();
                root.AddSubLeafsTo(leafs);
  
            }
            // Print settings load even when no group was found.
            printSettings.LoadFromXml(tree);
        }

        /// <summary>
        /// Adds each leaf whose Selected flag is set to the selection lists without clearing them
        /// first, then notifies subscribers.
        /// </summary>
        public void UpdateSelectedLeafs( bool forcedSelectAll )
        {
            this.forcedSelectAll = forcedSelectAll;
            List<AALeaf> selects = leafs.FindAll(delegate(AALeaf l) {return l.Selected;});
            foreach (AALeaf l in selects)
            {
                selectedLeafs.Add(l);
                selectedControls.Add(l.Child);
            }
            FireSelectionChanged();
        }

        #endregion

        #region PRINTING

        public Size PixelSize
        {
            get { return ClientSize; }
        }

        /// <summary>
        /// Each leaf container's bounds are scaled from the client area to printRect. Its outline
        /// is drawn one unit inside that rectangle, and the child is printed one unit further in.
        /// Selected leaves also get corner brackets whose arms are the scaled equivalent of 40
        /// pixels.
        /// </summary>
        public void Print(System.Drawing.Graphics printGfx, System.Drawing.Rectangle printRect)
        {
            Pen selPen = new Pen(printSettings.SelectionColor, 2f);
            Brush printBackBrush = new SolidBrush(printSettings.BackColor);
            Pen vissibilityPen = new Pen(PrintHelper.EnsureVisibility(printSettings.BackColor, printSettings.BackColor));
            printGfx.FillRectangle(printBackBrush, printRect);
            Rectangle rect;

            ProportionalPrintLayout printLayout = new ProportionalPrintLayout(ClientRectangle, printRect);
            int selW = printLayout.GetWidth(40, true);
            int selH = printLayout.GetHeight(40, true);
            foreach (AALeaf l in leafs)
            {
                rect = printLayout.GetRectangle( l.Container.Bounds);
                rect.Inflate(-1, -1);
                // The half-unit offset and the one-unit smaller size keep the outline inside rect.
                printGfx.DrawRectangle(vissibilityPen, rect.X + 0.5f, rect.Y + 0.5f, rect.Width - 1, rect.Height - 1);
                if (l.Selected)
                {
                    // Each corner gets one vertical arm of length selH (these four lines) and one
                    // horizontal arm of length selW (the next four).
                    printGfx.DrawLine(selPen, rect.X, rect.Y, rect.X, rect.Y + selH);
                    printGfx.DrawLine(selPen, rect.X, rect.Bottom, rect.X, rect.Bottom - selH);
                    printGfx.DrawLine(selPen, rect.Right, rect.Y, rect.Right, rect.Y + selH);
                    printGfx.DrawLine(selPen, rect.Right, rect.Bottom, rect.Right, rect.Bottom - selH);

                    printGfx.DrawLine(selPen, rect.X, rect.Y, rect.X + selW, rect.Y);
                    printGfx.DrawLine(selPen, rect.Right, rect.Y, rect.Right - selW, rect.Y);
                    printGfx.DrawLine(selPen, rect.X, rect.Bottom, rect.X + selW, rect.Bottom);
                    printGfx.DrawLine(selPen, rect.Right, rect.Bottom, rect.Right - selW, rect.Bottom);
                }
                rect.Inflate(-1, -1);
                PrintHelper.Print(printGfx, rect, l.Child);
            }

            vissibilityPen.Dispose();
            selPen.Dispose();
            printBackBrush.Dispose();

        }


        #endregion

        private Pen borderPen;
        private Pen forePen;
        private Pen flashPen;

        private AAGroup root;


        private RootSidePicker rootPicker;

        private SeparatorControl sepControl;

        private List<AALeaf> leafs;
        private List<AAGroup> groups;
        
        private PrintSettings printSettings;

        private bool allowLeafResize;
        private bool allowLeafDrag;
        private bool allowMinMaximize;
        private bool showSelection;
        /// <summary>
        /// Non-null only while LeafDragStart is running.
        /// </summary>
        private AALeaf dragSource;
        /// <summary>
        /// Set only by OnExternalSideDrop; Insert places controls relative to sideDestination at
        /// this side.
        /// </summary>
        private Side side;
        private AALeaf sideDestination;
    }

}
