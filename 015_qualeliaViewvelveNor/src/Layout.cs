/*
 * Holds a named tree of groups whose leaves are tiles, and draws, copies, saves and loads it.
 * Layout hands the tree work to its AAGroup root: leaf counting, deep copying through Copy,
 * painting through PaintLayout and XML through SaveToXml and LoadNodesFromXml. LayoutPaintArgs
 * carries the pens, brushes, font and flags used for painting, plus a leaf counter that
 * ControlLayout resets before each row.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using qualelia.View.Utility;

namespace qualelia.View.velveNor
{
    /// <summary>
    /// What Layout.Paint and AAGroup.PaintLayout draw with. Gfx is set by the caller for each paint.
    /// </summary>
    internal class LayoutPaintArgs
    {
        /// <summary>
        /// Shared centred, non-wrapping format; Paint copies it before changing the alignment, so
        /// the shared instance stays centred.
        /// </summary>
        public static StringFormat Format;

        static LayoutPaintArgs()
        {
            Format = new StringFormat(StringFormatFlags.NoWrap);
            Format.Alignment = StringAlignment.Center;
            Format.LineAlignment = StringAlignment.Center;
        }

        public Graphics Gfx;
        public Font Font;
        public Pen ForePen;
        public Pen SidePen;
        public Brush BackBrush;
        public Brush ForeBrush;
        public bool DrawText;
        public bool DrawNumbers;
        public int LeafCounter;
    }

    /// <summary>
    /// A named tile layout of the scenario player: a tree of groups whose leaves are the tiles,
    /// numbered in tree order (a rule's command i drives tile i).
    /// </summary>
    internal class Layout
    {
        private string name;
        private AAGroup root;

        public Layout(string name)
        {
            this.name = name;
            root = new AAGroup(Align.Horizontal);
        }

        public Layout(string name, AAGroup root)
        {
            this.name = name;
            this.root = root;
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public AAGroup Root
        {
            get { return root; }
        }

        public int LeafCount
        {
            get
            {
                // Counts by collecting the tree's leaves into a temporary list.
                List<AALeaf> leafs = new List<AALeaf>();
                root.AddSubLeafsTo(leafs);
                return leafs.Count;
            }
        }

        public Layout Clone()
        {
            // The name string is shared; the tree is duplicated by the root's Copy.
            return new Layout(name, root.Copy());
        }

        /// <summary>
        /// Draws the tiles into bounds; with DrawText the tiles take a 4:3 box on the left and the
        /// name is written beside it.
        /// </summary>
        public void Paint(Rectangle bounds, LayoutPaintArgs args)
        {
            Rectangle tiles = Rectangle.Inflate(bounds, -2, -2);
            if (args.DrawText)
                tiles.Width = System.Math.Min(tiles.Width, tiles.Height * 4 / 3);
            tiles.Width -= 1;
            tiles.Height -= 1;
            root.PaintLayout(tiles, args);
            if (args.DrawText)
            {
                // The name box starts 6 pixels right of the tiles, runs to the bounds' right edge
                // and keeps the full row height.
                RectangleF text = new RectangleF(tiles.Right + 6, bounds.Top, bounds.Right - tiles.Right - 6, bounds.Height);
                StringFormat format = new StringFormat(LayoutPaintArgs.Format);
                format.Alignment = StringAlignment.Near;
                args.Gfx.DrawString(name, args.Font, args.ForeBrush, text, format);
                format.Dispose();
            }
        }

        public void SaveToXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("Layout");
            XmlHelper.AddElement(xmlOut, "Name", name);
            root.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();
        }

        public static Layout LoadFromXml(XmlNode xmlIn)
        {
            string name = XmlHelper.LoadElementString(xmlIn, "Name", "");
            XmlNode group = xmlIn.SelectSingleNode("child::AANode");
            // Without an AANode child of type Group, the result has the loaded name and an empty
            // horizontal group.
            if (group == null || group.Attributes["Type"].Value != "Group")
                return new Layout(name);

            XmlAttribute align = group.Attributes["Align"];
            // A missing Align attribute means Horizontal; otherwise the attribute holds the enum's
            // integer value.
            AAGroup root = new AAGroup(align == null ? Align.Horizontal : (Align)int.Parse(align.Value));
            foreach (XmlNode sep in group.SelectNodes("child::AASeparator"))
                root.Separators.Add(new AASeparator((float)double.Parse(sep.InnerText, XmlHelper.NumberFormat)));
            root.LoadNodesFromXml(group.SelectSingleNode("child::AANodes"), null);
            return new Layout(name, root);
        }

        public override string ToString()
        {
            return name;
        }
    }
}
