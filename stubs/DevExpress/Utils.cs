// Stand-in for DevExpress.Utils, DevExpress.Utils.Menu and DevExpress.Data (appearances, formats, menu items, sort/unbound enums)
// used by the grid stand-in in this project. Written from the callers in 013-016.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace DevExpress.Data
{
    public enum ColumnSortOrder { None, Ascending, Descending }
    public enum UnboundColumnType { Bound, Integer, Decimal, DateTime, String, Boolean, Object }
}

namespace DevExpress.Utils
{
    public enum HorzAlignment { Default, Near, Center, Far }
    public enum DefaultBoolean { True, False, Default }
    public enum FormatType { None, Numeric, DateTime, Custom }

    /// <summary>Display format of a cell value: FormatType plus a .NET format string.</summary>
    public class FormatInfo
    {
        public FormatType FormatType { get; set; }
        public string FormatString { get; set; } = "";

        public string Format(object value)
        {
            if (value == null) return "";
            IFormattable f = value as IFormattable;
            if (FormatType != FormatType.None && f != null && !string.IsNullOrEmpty(FormatString))
                return f.ToString(FormatString, null);
            return value.ToString();
        }
    }

    public class AppearanceOptions
    {
        public bool UseBackColor { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseFont { get; set; }
        public bool UseTextOptions { get; set; }
    }

    public class TextOptions
    {
        public HorzAlignment HAlignment { get; set; }
    }

    /// <summary>Colours and font of one grid element; the grid stand-in reads them when it paints.</summary>
    public class AppearanceObject
    {
        private Color backColor = Color.Empty, foreColor = Color.Empty;
        private Font font;
        public AppearanceOptions Options { get; } = new AppearanceOptions();
        public TextOptions TextOptions { get; } = new TextOptions();
        public Color BackColor { get { return backColor; } set { backColor = value; Options.UseBackColor = true; } }
        public Color ForeColor { get { return foreColor; } set { foreColor = value; Options.UseForeColor = true; } }
        public Font Font { get { return font ?? System.Windows.Forms.Control.DefaultFont; } set { font = value; Options.UseFont = true; } }

        public Brush GetForeBrush(GraphicsCache cache)
        {
            return cache.GetSolidBrush(foreColor.IsEmpty ? SystemColors.ControlText : foreColor);
        }
    }

    /// <summary>Graphics plus cached solid brushes, disposed with the cache.</summary>
    public class GraphicsCache : IDisposable
    {
        private readonly Dictionary<Color, SolidBrush> brushes = new Dictionary<Color, SolidBrush>();
        public GraphicsCache(Graphics g) { Graphics = g; }
        public Graphics Graphics { get; private set; }

        public Brush GetSolidBrush(Color color)
        {
            SolidBrush b;
            if (!brushes.TryGetValue(color, out b))
                brushes[color] = b = new SolidBrush(color);
            return b;
        }

        public void Dispose()
        {
            foreach (SolidBrush b in brushes.Values) b.Dispose();
            brushes.Clear();
        }
    }
}

namespace DevExpress.Utils.Menu
{
    /// <summary>A context-menu entry: caption, image, click handler and a Tag.</summary>
    public class DXMenuItem
    {
        public DXMenuItem() { }
        public DXMenuItem(string caption) { Caption = caption; }
        public DXMenuItem(string caption, EventHandler click) : this(caption) { if (click != null) Click += click; }
        public DXMenuItem(string caption, EventHandler click, Image image) : this(caption, click) { Image = image; }

        public string Caption { get; set; }
        public Image Image { get; set; }
        public object Tag { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public bool BeginGroup { get; set; }
        public event EventHandler Click;

        public void PerformClick() { if (Click != null) Click(this, EventArgs.Empty); }
    }

    public class DXMenuItemCollection : List<DXMenuItem> { }

    /// <summary>A menu of DXMenuItems, shown as a ContextMenuStrip.</summary>
    public class DXPopupMenu : DXMenuItem
    {
        public DXMenuItemCollection Items { get; } = new DXMenuItemCollection();

        public void Show(System.Windows.Forms.Control control, Point location)
        {
            System.Windows.Forms.ContextMenuStrip strip = new System.Windows.Forms.ContextMenuStrip();
            // Items are added flat, so an item that is itself a DXPopupMenu appears as a single
            // entry whose own Items are never shown. In DevExpress, such an item opens its items
            // as a submenu.
            foreach (DXMenuItem item in Items)
            {
                if (!item.Visible) continue;
                if (item.BeginGroup && strip.Items.Count > 0) strip.Items.Add(new System.Windows.Forms.ToolStripSeparator());
                DXMenuItem it = item;
                System.Windows.Forms.ToolStripItem ti = strip.Items.Add(it.Caption, it.Image, (s, e) => it.PerformClick());
                ti.Enabled = it.Enabled;
            }
            strip.Closed += (s, e) => strip.BeginInvoke(new Action(strip.Dispose));
            strip.Show(control, location);
        }
    }
}
