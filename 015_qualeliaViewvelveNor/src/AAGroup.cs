/*
 * Splits a rectangle into tiles as a tree: a group divides its area along one axis among child
 * nodes, which are leaves or nested groups. A thin separator sits between each pair of neighbours,
 * placed at a fraction of the group's extent. Adding, inserting or deleting a node rebuilds the
 * separator list, spreads the separators evenly and then runs DoLayout, which assigns each child
 * its rectangle. Setting a nested group's Bounds lays out that group in turn, so one assignment to
 * the root cascades down the tree. Further methods reshape the tree after a leaf is moved, persist
 * the structure as XML, and address leaves by lists of child indices.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using qualelia.View.Utility;

namespace qualelia.View.velveNor
{
    /// <summary>
    /// A group has no parent link of its own; only leaves record the group that holds them, through
    /// ParentGroup.
    /// </summary>
    class AAGroup : AANode
    {
        /// <summary>
        /// Horizontal places children side by side along X with vertical separators; any other
        /// value stacks them along Y.
        /// </summary>
        private Align align;
        /// <summary>
        /// Child order is significant: it is the on-screen order, the XML order and the index used
        /// by GetLocation and GetLeaf.
        /// </summary>
        private LinkedList<AANode> nodes;
        /// <summary>
        /// Separator k lies between child k and child k+1, so DoLayout expects exactly one fewer
        /// separator than children whenever there are two or more children.
        /// </summary>
        private List<AASeparator> separators;
        private Rectangle bounds;

        /// <summary>
        /// Thickness in pixels of each separator strip; DoLayout leaves this gap between
        /// neighbouring children.
        /// </summary>
        public const int SPACE = 2;

        public AAGroup(Align align)
        {
            this.align = align;
            nodes = new LinkedList<AANode>();
            separators = new List<AASeparator>();
        }

        /// <summary>
        /// Starts a horizontal group that holds the given leaf; the leaf's ParentGroup is not set
        /// here and no layout runs.
        /// </summary>
        public AAGroup(AALeaf leaf)
            : this(Align.Horizontal)
        {
            nodes.AddLast(leaf);
        }
        
        /// <summary>
        /// Builds a copy of the structure only: alignment, nesting and separator fractions are
        /// kept, but each leaf becomes a new empty leaf with no control and no tree, and bounds are
        /// not copied.
        /// </summary>
        public AAGroup Copy()
        {
            AAGroup dest = new AAGroup(align);
            InternalCopy(dest);
            return dest;
        }

        /// <summary>
        /// Recursive worker for Copy; dest must be an empty group with the matching alignment.
        /// </summary>
        private void InternalCopy(AAGroup dest)
        {
            foreach (AASeparator s in separators)
            {
                dest.separators.Add(new AASeparator(s.Percentage));
            }

            foreach (AANode n in nodes)
            {
                AAGroup g = n as AAGroup;
                if (g == null)
                {
                    // The new leaf records the group being filled as its parent.
                    dest.nodes.AddLast(new AALeaf(null, dest, null));
                }
                else
                {
                    AAGroup groupCopy = new AAGroup(g.align);
                    g.InternalCopy(groupCopy);
                    dest.nodes.AddLast(groupCopy);
                }
            }
        }

        /// <summary>
        /// Disposing the tree disposes every leaf below it; the groups themselves own no controls.
        /// </summary>
        public override void Dispose()
        {
            foreach (AANode node in nodes)
            {
                node.Dispose();
            }
        }

        public override void ProhibitChildDrop()
        {
            foreach (AANode node in nodes)
            {
                node.ProhibitChildDrop();
            }
        }

        public override void RestoreChildDrop()
        {
            foreach (AANode node in nodes)
            {
                node.RestoreChildDrop();
            }
        }

        /// <summary>
        /// Called after exactly one node has been appended. The very first node needs no separator.
        /// All separators are then spread evenly, which discards any positions the user had set;
        /// for example, with 3 children the two separators land at 1/3 and 2/3.
        /// </summary>
        private void OnNodeAdded()
        {
            if (nodes.Count > 1)
            {
                separators.Add(new AASeparator());
            }
            for (int i = 0; i < separators.Count; i++)
            {
                // Even spacing: separator i of n sits at (i + 1) / (n + 1) of the extent.
                separators[i].Percentage = ((float)i + 1) / ((float)separators.Count + 1);
            }
            DoLayout();
        }

        /// <summary>
        /// Used after several nodes were spliced in at once. It adjusts the separator count toward
        /// nodes.Count - 1, then respaces evenly and lays out again.
        /// </summary>
        private void OnNodesAltered()
        {
            if (separators.Count < nodes.Count - 1)
            {
                for (int i = 0; i < nodes.Count - 1 - separators.Count; i++)
                {
                    separators.Add(new AASeparator());
                }
            }
            else if (separators.Count > nodes.Count - 1)
            {
                int start = separators.Count - nodes.Count;
                separators.RemoveRange(start, start + 1);
            }
            for (int i = 0; i < separators.Count; i++)
            {
                separators[i].Percentage = ((float)i + 1) / ((float)separators.Count + 1);
            }
            DoLayout(); 
        }

        /// <summary>
        /// Only a leaf gets its parent pointer updated, because groups keep no parent link. The
        /// call always ends in a full even respacing and layout of this group.
        /// </summary>
        public void Add(AANode node)
        {
            AALeaf leaf = node as AALeaf;
            if (leaf != null)
            {
                leaf.ParentGroup = this;
            }
            nodes.AddLast(node);
            OnNodeAdded();
        }

        /// <summary>
        /// Appends two nodes and lays out only once. The extra separator is added only when the
        /// group already held two or more nodes. On a fresh group, which is how Insert uses it,
        /// node1 becomes the first child and gets no separator, and Add(node2) then adds the single
        /// separator at 0.5.
        /// </summary>
        public void Add(AANode node1, AANode node2)
        {
            if (nodes.Count > 1)
            {
                separators.Add(new AASeparator());
            }
            AALeaf leaf1 = node1 as AALeaf;
            if (leaf1 != null)
            {
                leaf1.ParentGroup = this;
            }
            nodes.AddLast(node1);
            Add(node2);
        }

        /// <summary>
        /// Removes a direct child leaf only; if the leaf is elsewhere in the tree nothing happens.
        /// The group may be left empty, which DeleteEmptyGroups handles later.
        /// </summary>
        public void Delete(AALeaf leaf)
        {
            if (nodes.Remove(leaf))
            {
                leaf.ParentGroup = null;
                // The last separator is dropped whatever the leaf's position was, since the
                // remaining separators are all respaced evenly right after.
                if (separators.Count > 0)
                {
                    separators.RemoveAt(separators.Count - 1);
                }
                for (int i = 0; i < separators.Count; i++)
                {
                    separators[i].Percentage = ((float)i + 1) / ((float)separators.Count + 1);
                }
                DoLayout(); 
            }
        }
         

        /// <returns>null on sucess, new group on failure</returns>
        public AAGroup Insert(AALeaf sourceLeaf, AANode destinationNode, Side side)
        {
            // Places sourceLeaf beside destinationNode on the given side. When the side's axis
            // matches this group's axis, the leaf joins this group directly: at the start or end
            // if destinationNode is not a leaf, otherwise right before or after it. When the axes
            // differ, a new sub-group on the side's axis is built to hold both nodes.
            AALeaf l = destinationNode as AALeaf;
            if (align == AATreeControl.GetAlign(side))
            {
                //insert into self
                if (l == null)
                {
                    if (AATreeControl.InsertsBefore(side))
                    {
                        nodes.AddFirst(sourceLeaf);
                    }
                    else
                    {
                        nodes.AddLast(sourceLeaf);
                    }
                }
                else
                {
                    LinkedListNode<AANode> node1 = nodes.Find(l);
                    if (AATreeControl.InsertsBefore(side))
                    {
                        nodes.AddBefore(node1, sourceLeaf);
                    }
                    else
                    {
                        nodes.AddAfter(node1, sourceLeaf);
                    }
                }
                sourceLeaf.ParentGroup = this;
                OnNodeAdded();
            }
            else
            {
                // The sub-group takes the destination's rectangle before anything is added to it,
                // so the layout run by its Add splits exactly the area the destination occupied.
                AAGroup sub = new AAGroup(AATreeControl.GetAlign(side));
                sub.Bounds = destinationNode.Bounds;
                if (AATreeControl.InsertsBefore(side))
                {
                    sub.Add(sourceLeaf, destinationNode);
                }
                else
                {
                    sub.Add(destinationNode, sourceLeaf);
                }
                sourceLeaf.ParentGroup = sub;
                if (l == null)
                {
                    // The destination is a group and is not replaced inside this group here; the
                    // caller has to put the returned group in its place.
                    return sub;
                }
                else
                {
                    l.ParentGroup = sub;
                    // The sub-group takes the leaf's slot, so the child count and the separators
                    // of this group stay unchanged.
                    nodes.AddBefore(nodes.Find(destinationNode), sub);
                    nodes.Remove(l);
                }
            }
            return null;
        }

        /// <summary>
        /// Deletes empty groups recursively
        /// </summary>
        public void DeleteEmptyGroups()
        {
            // Iterates over a snapshot so that children can be removed from the linked list during
            // the loop. Only groups that are already empty are removed, and no respacing or layout
            // follows.
            foreach (AANode n in new List<AANode>(nodes))
            {
                AAGroup g = n as AAGroup;
                if (g != null)
                {
                    if (g.nodes.Count == 0)
                    {
                        nodes.Remove(n);
                        if (separators.Count > 0)
                        {
                            separators.RemoveAt(separators.Count - 1);
                        }
                    }
                    else
                    {
                        g.DeleteEmptyGroups();
                    }
                }
            }
        }

        /// <summary>
        /// Deletes groups with only 1 entry or with the same align as this group
        /// </summary>
        public AAGroup DeleteObsoleteGroups(bool firstTime)
        {
            // First collects each child group that has a single child or shares this group's axis,
            // together with that group's children. In a second pass those children are spliced
            // into the slot of their group and the group is removed. groupsToDelete[i] and
            // nodesList[i] belong together. Leaves taken over are re-parented to this group, while
            // the separators of removed groups are not kept.
            List<AANode> groupsToDelete = new List<AANode>();
            List<List<AANode>> nodesList = new List<List<AANode>>();
            foreach (AANode n in nodes)
            {
                AAGroup g = n as AAGroup;
                if (g != null)
                {
                    if (g.nodes.Count == 1)
                    {
                        groupsToDelete.Add(g);
                        List<AANode> l = new List<AANode>(1);
                        l.Add(g.nodes.First.Value);
                        nodesList.Add(l);
                    }
                    else if (g.align == align)
                    {
                        groupsToDelete.Add(g);
                        List<AANode> l = new List<AANode>(g.nodes.Count);
                        foreach (AANode n2 in g.nodes)
                        {
                            l.Add(n2);
                        }
                        nodesList.Add(l);
                    }
                }
            }
            bool doOnNodesAltered = false;
            for (int i = 0; i < nodesList.Count; i++)
            {
                // Splicing a single node keeps the child count, so the separators only need fixing
                // when a group with several children was flattened.
                doOnNodesAltered = doOnNodesAltered || nodesList[i].Count > 1;
                LinkedListNode<AANode> node = nodes.Find(groupsToDelete[i]);
                foreach (AANode n in nodesList[i])
                {
                    nodes.AddBefore(node, n);

                    AALeaf l = n as AALeaf;
                    if (l != null)
                    {
                        l.ParentGroup = this;
                    }

                    // One separator is added per node spliced from a multi-child group.
                    // OnNodesAltered then adjusts the count and respaces evenly.
                    if (nodesList[i].Count > 1)
                    {
                        separators.Add(new AASeparator());
                    }
                }
                nodes.Remove(node);
            }
            if (doOnNodesAltered)
            {
                OnNodesAltered();
            }
            // When only single-child wrappers were unwrapped, the node lifted into place may
            // itself be a group that can now collapse, so this group is checked again.
            if (groupsToDelete.Count > 0 && !doOnNodesAltered)
            {
                DeleteObsoleteGroups(false);
            }
            foreach (AANode n in nodes)
            {
                AAGroup g = n as AAGroup;
                if (g != null)
                {
                    // Passing false means nested calls never return a replacement; only the
                    // outermost caller receives one.
                    g.DeleteObsoleteGroups(false);
                }
            }
            // When the top group is left with one child, that child is returned as the group to
            // use instead of this one. The return value is null if that child is a leaf.
            if (firstTime && nodes.Count == 1)
            {
                return nodes.First.Value as AAGroup;
            }
            return null;
        }

        /// <summary>
        /// Assigning the bounds immediately lays out all children, and through their Bounds setters
        /// the whole subtree below them.
        /// </summary>
        public override Rectangle Bounds
        {
            get
            {
                return bounds;
            }
            set
            {
                bounds = value;
                DoLayout();
            }
        }

        /// <summary>
        /// Separator positions are truncated to whole pixels. Example, horizontal with X = 0, Width
        /// = 300 and three children: separators at x 100 and 200, 2 wide. The children then span
        /// 0–100, 102–200 and 202–300, widths 100, 98 and 98.
        /// </summary>
        public void DoLayout()
        {
            if (nodes.Count > 1)
            {
                if (align == Align.Horizontal)
                {
                    foreach (AASeparator s in separators)
                    {
                        // The separator starts at its fractional offset, so the strip eats into
                        // the following child rather than being centred.
                        s.Bounds = new Rectangle(Bounds.X + (int)(s.Percentage * Bounds.Width), Bounds.Y, AAGroup.SPACE, Bounds.Height);
                    }
                    // The first child runs from the group's edge up to the first separator; the
                    // last child below runs from the last separator to the far edge.
                    nodes.First.Value.Bounds = new Rectangle(Bounds.X, Bounds.Y, separators[0].Bounds.X - Bounds.X, Bounds.Height);
                    LinkedListNode<AANode> node = nodes.First.Next;
                    int i = 1;
                    while (node != nodes.Last)
                    {
                        node.Value.Bounds = new Rectangle(separators[i - 1].Bounds.Right, Bounds.Y, separators[i].Bounds.X - separators[i - 1].Bounds.Right, Bounds.Height);
                        i++;
                        node = node.Next;
                    }
                    // separators[nodes.Count - 2] is the last separator when the count invariant
                    // holds.
                    nodes.Last.Value.Bounds = new Rectangle(separators[nodes.Count - 2].Bounds.Right, Bounds.Y, Bounds.Right - separators[nodes.Count - 2].Bounds.Right, Bounds.Height);
                }
                else
                {
                    foreach (AASeparator s in separators)
                    {
                        s.Bounds = new Rectangle(Bounds.X, Bounds.Y + (int)(s.Percentage * Bounds.Height), Bounds.Width, AAGroup.SPACE); ;
                    }
                    nodes.First.Value.Bounds = new Rectangle(Bounds.X, Bounds.Y, Bounds.Width, separators[0].Bounds.Y - Bounds.Y);
                    LinkedListNode<AANode> node = nodes.First.Next;
                    int i = 1;
                    while (node != nodes.Last)
                    {
                        node.Value.Bounds = new Rectangle(Bounds.X, separators[i - 1].Bounds.Bottom, Bounds.Width, separators[i].Bounds.Y - separators[i - 1].Bounds.Bottom);
                        i++;
                        node = node.Next;
                    }
                    nodes.Last.Value.Bounds = new Rectangle(Bounds.X, separators[nodes.Count - 2].Bounds.Bottom, Bounds.Width, Bounds.Bottom - separators[nodes.Count - 2].Bounds.Bottom);
                }
            }
            else 
            {
                // Zero or one child: a single child fills the whole group area, and with no
                // children nothing is set.
                foreach (AANode n in nodes)
                {
                    n.Bounds = Bounds;;
                }
            }
        }

        /// <summary>
        /// Draws a preview of the layout into a given rectangle without touching real bounds. It
        /// uses the separator fractions but leaves no gap between children. With width 300 and
        /// fractions 1/3 and 2/3, the children are drawn at 0–100, 100–200 and 200–300. bounds is a
        /// struct copy, so changing it here does not affect the caller.
        /// </summary>
        public void PaintLayout(Rectangle bounds, LayoutPaintArgs args)
        {
            int size = (align == Align.Horizontal ? bounds.Width : bounds.Height);
            int part1start = (align == Align.Horizontal ? bounds.Left : bounds.Top);
            int part2end = (align == Align.Horizontal ? bounds.Right : bounds.Bottom);
            int part1end = part1start;
            int counter = 0;
            foreach (AANode n in nodes)
            {
                int part2start;
                if (counter < separators.Count)
                {
                    // part1end holds where the previous child ended, and part2start is where this
                    // child ends; the last child runs to the far edge.
                    part2start = part1start + (int)(separators[counter].Percentage * size);
                }
                else
                {
                    part2start = part2end;
                }
                AAGroup g = n as AAGroup;

                if (align == Align.Horizontal)
                {
                    bounds.X = part1end;
                    bounds.Width = part2start - part1end;
                }
                else
                {
                    bounds.Y = part1end;
                    bounds.Height = part2start - part1end;
                }

                if (g == null)
                {
                    args.Gfx.FillRectangle(args.BackBrush, bounds);
                    args.Gfx.DrawRectangle(args.ForePen, bounds);
                    args.Gfx.DrawRectangle(args.SidePen, Rectangle.Inflate(bounds, -1, -1));
                    if (args.DrawNumbers)
                    {
                        // LeafCounter is shared through args, so leaves are numbered in
                        // depth-first order across all nested groups.
                        args.Gfx.DrawString((args.LeafCounter++).ToString(), args.Font, args.ForeBrush, bounds, LayoutPaintArgs.Format);
                    }
                }
                else
                {
                    g.PaintLayout(bounds, args);
                }
                
                part1end = part2start;
                counter++;
            }
        }

        #region Accessors

        public Align Alignment
        {
            get
            {
                return align;
            }
        }

        public List<AASeparator> Separators
        {
            get
            {
                return separators;
            }
        }

        #endregion

        /// <summary>
        /// Gathers leaf controls in depth-first child order. A leaf with no control contributes
        /// null.
        /// </summary>
        public override void GetOrderedControls(List<Control> list)
        {
            foreach (AANode n in nodes)
            {
                n.GetOrderedControls(list);
            }
        }

        /// <summary>
        /// Pre-order: this group is added before its nested groups.
        /// </summary>
        public void AddSubGroupsTo(IList<AAGroup> groupList)
        {
            groupList.Add(this);
            foreach (AANode n in nodes)
            {
                AAGroup g = n as AAGroup;
                if (g != null)
                {
                    g.AddSubGroupsTo(groupList);
                }
            }
        }

        /// <summary>
        /// Adds leaves left to right in depth-first order. A node that is not a leaf is assumed to
        /// be a group.
        /// </summary>
        public void AddSubLeafsTo(IList<AALeaf> leafList)
        {
            foreach (AANode n in nodes)
            {
                if (n is AALeaf)
                {
                    leafList.Add(n as AALeaf);
                }
                else
                {
                    (n as AAGroup).AddSubLeafsTo(leafList);
                }
            }
        }

        public override string ToString()
        {
            return "[g: " + GetHashCode() + "(" + nodes.Count + ") (" + align + ")]";
        }

        public string ToString2()
        {
            return GetHashCode() + "";
        }

        public void Print(string space)
        {
            space = space + "\t\t";
            foreach (AANode n in nodes)
            {
                if (n is AAGroup)
                {
                    (n as AAGroup).Print(space);
                }
            }
        }

        public override void SaveToXml(XmlTextWriter xmlOut)
        {
            // save this group node element
            xmlOut.WriteStartElement("AANode");
            xmlOut.WriteAttributeString("Type", "Group");
            xmlOut.WriteAttributeString("Align", "" + (int)Alignment);

            // save the separators
            foreach (AASeparator s in separators)
            {
                XmlHelper.AddElement(xmlOut, "AASeparator", (double)s.Percentage);
            }

            xmlOut.WriteStartElement("AANodes");
            // save all the nodes
            foreach (AANode n in nodes)
            {
                n.SaveToXml(xmlOut);
            }
            xmlOut.WriteEndElement(); // end AANodes

            xmlOut.WriteEndElement(); // end AANode
        }



        /// <summary>
        /// Fills nrList with the index path to the leaf hosting c, pushing each index before
        /// descending and popping it on a miss. Example: c in child 1 of this group's child 2 gives
        /// [2, 1]. On failure nrList is left as it was.
        /// </summary>
        public override bool GetLocation(Control c, List<int> nrList)
        {
            int index = 0;
            foreach (AANode node in nodes)
            {
                nrList.Add(index);
                if (node.GetLocation(c, nrList))
                {
                    return true;
                }
                nrList.RemoveAt(nrList.Count - 1);
                index++;
            }
            return false;
        }

        /// <summary>
        /// Follows an index path such as one produced by GetLocation. This consumes nrList: the
        /// leading index is removed at each level. Example [2, 1]: index 2 is read, the list
        /// becomes [1], and child 2, which must be a group, returns its child 1 if that is a leaf.
        /// A wrong node type or an out-of-range index yields null.
        /// </summary>
        public AALeaf GetLeaf(List<int> nrList)
        {
            if (nrList.Count > 0)
            {
                int index = nrList[0];

                if (nrList.Count == 1)
                {
                    if (nodes.Count <= index)
                        return null;
                    List<AANode> list = new List<AANode>(nodes);
                    return list[index] as AALeaf;
                }

                // The list is copied into a List because LinkedList has no index access.
                nrList.RemoveAt(0);
                if (nodes.Count <= index)
                    return null;
                List<AANode> nodeList = new List<AANode>(nodes);
                AAGroup group = nodeList[index] as AAGroup;
                if (group != null)
                {
                    return group.GetLeaf(nrList);
                }
            }
            return null;
        }

        public void LoadNodesFromXml(XmlNode node, AATreeControl tree)
        {
            // Replaces the children of this group. The separators of this group are not reset
            // here, and no layout runs. The local variable nodes declared below shadows the field,
            // so the field is reached as this.nodes throughout.
            this.nodes.Clear(); 

            // get all node elements
            XmlNodeList nodes = node.SelectNodes("child::AANode");

            // create leaf for every node
            foreach (XmlNode nd in nodes)
            {
                // load the node type (group or leaf)
                string type = nd.Attributes["Type"].Value;

                if (type == "Leaf")
                {
                    AALeaf leaf = new AALeaf(null, this, tree);
                    leaf.Selected = XmlHelper.LoadElementBool(nd, "Selected", false);
                    // A loaded leaf has no hosted control yet. Its container is still placed on
                    // the tree control so a control can be attached later through Child.
                    this.nodes.AddLast(leaf);
                    if (tree != null)
                        tree.Controls.Add(leaf.Container);
                }
                else if (type == "Group")
                {
                    XmlAttribute alignAttr = nd.Attributes["Align"];
                    // A missing Align attribute yields alignment value 0. The separators come from
                    // the AASeparator children written by SaveToXml, and the children come from
                    // its AANodes element.
                    int align = alignAttr == null ? 0 : int.Parse(alignAttr.Value);
                    AAGroup group = new AAGroup((Align)align);
                    this.nodes.AddLast(group);

                    // load the separators
                    XmlNodeList sepNodes = nd.SelectNodes("child::AASeparator");
                    foreach (XmlNode sep in sepNodes)
                    {
                        group.Separators.Add(new AASeparator((float)double.Parse(sep.InnerText, XmlHelper.NumberFormat)));
                    }

                    // navigate to the AANodes node
                    group.LoadNodesFromXml(nd.SelectSingleNode("child::AANodes"), tree);
                }
            }
        }
    }
}
