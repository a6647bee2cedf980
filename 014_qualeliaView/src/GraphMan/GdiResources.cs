/*
 * Holds the GDI+ drawing objects for a graph view. A static constructor loads the cursors and icon
 * image lists once from embedded resources, and all instances share them. Each instance owns its
 * own pens, brushes and fonts, built from a PrefGraphMan configuration. CreateResources first
 * calls CleanupResources to dispose the previous set and then rebuilds everything, so it can be
 * called again when the configuration or the Graphics changes.
 */
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using qualelia.View.Utility;

namespace qualelia.View.GraphMan
{
	public class GdiResources
	{
		/// <summary>
		/// Nine cursors loaded from resource bytes in a fixed slot order; slots 5 to 8 are labelled
		/// in the static constructor.
		/// </summary>
		public static Cursor[] cursors;

		public static ImageList arrows;
		public static ImageList zoom;
		public static ImageList zoomVertical;
		public static ImageList close;
		public static ImageList error;
		public static ImageList LargeToolbar;
		public static ImageList SmallToolbar;

		/// <summary>
		/// Sixteen channel slots, each with one pen, one outline brush and one fill brush.
		/// CreateResources fills slot i from the configured signal colour at the same position.
		/// </summary>
		public Pen[] penChannel = new Pen[16];
		public Brush[] brushChannel = new Brush[16];
		public Brush[] fillBrush = new Brush[16];

		public Brush brushBackground;
		public Brush brushInnerRect;
		/// <summary>
		/// Gradient for the inner rectangle. brushInnerRect is non-null only when all the
		/// gradient's colours are the same.
		/// </summary>
		public ColorBlend colorInnerRect;
		public Brush brushText;

		public Font fontAxis;
		public SizeF axisFontSize;
		public Font fontLegend;
		public Font fontText;
		public Pen penAxis;
		public Pen penGrid;

		/// <summary>
		/// Returns false here; a subclass can override it to report printing.
		/// </summary>
		public virtual bool IsPrinting
		{
			get { return false; }
		}

		static GdiResources()
		{
			cursors = new Cursor[9];
			cursors[0] = new Cursor(new MemoryStream(qualelia.View.Properties.Resources.drag_ana));
			cursors[1] = new Cursor(new MemoryStream(qualelia.View.Properties.Resources.drag_dig));
			cursors[2] = new Cursor(new MemoryStream(qualelia.View.Properties.Resources.drag_sca));
			cursors[3] = new Cursor(new MemoryStream(qualelia.View.Properties.Resources.drag_Y));
			cursors[4] = new Cursor(new MemoryStream(qualelia.View.Properties.Resources.scale));
			// trigger
			cursors[5] = new Cursor(new MemoryStream(qualelia.View.Properties.Resources.drag_trigger));
			// copy Yaxis
			cursors[6] = new Cursor(new MemoryStream(qualelia.View.Properties.Resources.drag_copy));
			// move mx cursor 1
			cursors[7] = new Cursor(new MemoryStream(qualelia.View.Properties.Resources.drag_mx1));
			// move mx cursor 2
			cursors[8] = new Cursor(new MemoryStream(qualelia.View.Properties.Resources.drag_mx2));

			arrows = new ImageList();
			arrows.ColorDepth = ColorDepth.Depth32Bit;
			arrows.ImageSize = new Size(12, 10);
			arrows.TransparentColor = Color.White;
			// AddStrip cuts the bitmap into consecutive images of ImageSize, so a strip 36 pixels
			// wide gives three 12 by 10 arrows. White pixels become transparent.
			arrows.Images.AddStrip(qualelia.View.Properties.Resources.arrows);

			zoom = new ImageList();
			zoom.ColorDepth = ColorDepth.Depth32Bit;
			zoom.ImageSize = new Size(35, 17);
			zoom.TransparentColor = Color.White;
			zoom.Images.AddStrip(qualelia.View.Properties.Resources.zoom);

			zoomVertical = new ImageList();
			zoomVertical.ColorDepth = ColorDepth.Depth32Bit;
			zoomVertical.ImageSize = new Size(17, 35);
			zoomVertical.TransparentColor = Color.White;
			zoomVertical.Images.AddStrip(qualelia.View.Properties.Resources.zoomVertical);

			close = new ImageList();
			close.ColorDepth = ColorDepth.Depth8Bit;
			close.ImageSize = new Size(7, 5);
			close.TransparentColor = Color.White;
			close.Images.AddStrip(qualelia.View.Properties.Resources.close);

			error = new ImageList();
			error.ColorDepth = ColorDepth.Depth24Bit;
			error.ImageSize = new Size(11, 13);
			error.TransparentColor = Color.Magenta;
			error.Images.AddStrip(qualelia.View.Properties.Resources.error);

			LargeToolbar = new ImageList();
			LargeToolbar.ColorDepth = ColorDepth.Depth24Bit;
			LargeToolbar.ImageSize = new Size(24, 24);
			LargeToolbar.TransparentColor = Color.Magenta;
			LargeToolbar.Images.AddStrip(qualelia.View.Properties.Resources.LargeToolbar);

			SmallToolbar = new ImageList();
			SmallToolbar.ColorDepth = ColorDepth.Depth24Bit;
			SmallToolbar.ImageSize = new Size(16, 16);
			SmallToolbar.TransparentColor = Color.Magenta;
			SmallToolbar.Images.AddStrip(qualelia.View.Properties.Resources.SmallToolbar);
		}

		public GdiResources()
		{ }

		/// <summary>
		/// Disposes each pen and brush that is not null, such as brushInnerRect when it was left
		/// unset. The references are not cleared afterwards. Fonts are assigned from config, not
		/// created here, and are left alone.
		/// </summary>
		public void CleanupResources()
		{
			if (brushBackground != null)
				brushBackground.Dispose();
			if (brushInnerRect != null)
				brushInnerRect.Dispose();
			if (brushText != null)
				brushText.Dispose();
			if (penAxis != null)
				penAxis.Dispose();
			if (penGrid != null)
				penGrid.Dispose();

			for (int i = 0; i < penChannel.Length; i++)
				if (penChannel[i] != null)
					penChannel[i].Dispose();

			for (int i = 0; i < brushChannel.Length; i++)
				if (brushChannel[i] != null)
					brushChannel[i].Dispose();

			for (int i = 0; i < fillBrush.Length; i++)
				if (fillBrush[i] != null)
					fillBrush[i].Dispose();
		}

		public void CreateResources(PrefGraphMan config, Graphics g, bool bAllowTransparent)
		{
			// Disposing first keeps repeated calls from leaking the previous set of GDI objects.
			CleanupResources();

			brushBackground = new SolidBrush(config.BackgroundColor);
			colorInnerRect = config.BackColor;

			// A blend with one colour, or with several identical colours, becomes a solid brush.
			// Any neighbour that differs leaves brushInnerRect null, so the inner area is then
			// described only by colorInnerRect.
			bool bEqual = true;
			for (int i = 1; i < colorInnerRect.Colors.Length; i++)
			{
				if (colorInnerRect.Colors[i - 1] != colorInnerRect.Colors[i])
				{
					bEqual = false;
					break;
				}
			}
			if (bEqual)
				brushInnerRect = new SolidBrush(colorInnerRect.Colors[0]);
			else
				brushInnerRect = null;
			brushText = new SolidBrush(config.AxisColor);

			penAxis = new Pen(config.AxisColor);
			penGrid = new Pen(config.GridColor);

			Color[] colors = config.SignalColors;

			for (int i = 0; i < colors.Length; i++)
				penChannel[i] = new Pen(colors[i]);
			for (int i = 0; i < penChannel.Length; i++)
				brushChannel[i] = new SolidBrush(colors[i]);
			// With transparency allowed, the fill keeps the channel colour at alpha 164 of 255,
			// about 64 percent opaque. Otherwise it uses the opaque lightened colour from
			// PrintHelper.Lighten.
			if (bAllowTransparent)
			{
				for (int i = 0; i < penChannel.Length; i++)
					fillBrush[i] = new SolidBrush(Color.FromArgb(164, colors[i]));
			}
			else
			{
				for (int i = 0; i < penChannel.Length; i++)
					fillBrush[i] = new SolidBrush(PrintHelper.Lighten(colors[i]));
			}
			fontAxis = config.AxisFont;
			fontLegend = config.LegendFont;
			fontText = config.TextFont;
			// Size of a single digit in the axis font, measured on the given Graphics so it
			// matches that device.
			axisFontSize = g.MeasureString("0", fontAxis);
		}
	}
}
