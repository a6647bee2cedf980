/*
 * Holds the view's colour, font and curve-colour scheme and turns it into the GDI+ pens, brushes,
 * fonts and recoloured image lists used for drawing. ResourcesSettings is the plain data: it is
 * read from and written to the profile under a key chosen by plrHost, or to and from an XML
 * element, and it can be cloned and compared. Resources is created only through LoadFromRegistry,
 * whose first ApplySettings call builds every drawing object; later ApplySettings or LoadFromXml
 * calls rebuild only what changed. Resources keeps its own clone of the settings, so callers may
 * dispose what they pass in, while cursors and toolbar image lists are static and shared.
 */
using System;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using qualelia.View.Utility;

namespace qualelia.View.selleTro
{
	/// <summary>
	/// Each instance owns its font and must be disposed; Clone gives the copy its own Font so both
	/// can be disposed independently.
	/// </summary>
	public class ResourcesSettings : IDisposable
	{
		/// <summary>
		/// There are 16 default colours, and both loaders pad or cut the curve colour array to this
		/// length.
		/// </summary>
		public static int NrSupportedColors
		{
			get { return DefaultCurveColors.Length; }
		}

		private const string section = "Resources";

		public Font font;
		public Color backColor, foreColor, chartColor, gridColor;
		public Color[] curveColors;
		public bool allowTransparant;
		/// <summary>
		/// Chooses the profile key for registry load and save: "Plr" when true, otherwise the
		/// section constant. Clone carries it over.
		/// </summary>
		private bool plrHost;

		private static readonly Color[] DefaultCurveColors =
		{
			Color.FromArgb(85, 85, 255),
			Color.FromArgb(255, 85, 85),
			Color.FromArgb(85, 255, 85),
			Color.FromArgb(170, 85, 0),
			Color.FromArgb(0, 0, 170),
			Color.FromArgb(0, 170, 0),
			Color.FromArgb(0, 170, 170),
			Color.FromArgb(170, 0, 0),
			Color.FromArgb(170, 0, 170),
			Color.FromArgb(112, 128, 144),
			Color.FromArgb(85, 255, 255),
			Color.FromArgb(255, 85, 255),
			Color.FromArgb(255, 182, 193),
			Color.FromArgb(218, 155, 32),
			Color.FromArgb(139, 0, 139),
			Color.FromArgb(255, 255, 85),
		};

		//*** possible cursors for moving stuff ***
		public static System.Windows.Forms.Cursor MoveHorX1;
		public static System.Windows.Forms.Cursor MoveHorX2;
		public static System.Windows.Forms.Cursor MoveHorY1;
		public static System.Windows.Forms.Cursor MoveHorY2;

		public static System.Windows.Forms.Cursor MoveVertX1;
		public static System.Windows.Forms.Cursor MoveVertX2;
		public static System.Windows.Forms.Cursor MoveVertY1;
		public static System.Windows.Forms.Cursor MoveVertY2;

        /// <summary>
        /// Loads eight move cursors from embedded resources. If any load throws, all eight are
        /// replaced, including those already loaded: the Vert set by the system SizeNS cursor and
        /// the Hor set by SizeWE.
        /// </summary>
        static ResourcesSettings()
        {
            //Load Cursor Images
            Stream resource;
            Assembly myAssembly = Assembly.GetExecutingAssembly();
            try
            {
                resource = myAssembly.GetManifestResourceStream("qualelia.View.selleTro.Resources.move_NS_X1.cur");
                MoveVertX1 = new Cursor(resource);
                resource = myAssembly.GetManifestResourceStream("qualelia.View.selleTro.Resources.move_NS_X2.cur");
                MoveVertX2 = new Cursor(resource);
                resource = myAssembly.GetManifestResourceStream("qualelia.View.selleTro.Resources.move_NS_Y1.cur");
                MoveVertY1 = new Cursor(resource);
                resource = myAssembly.GetManifestResourceStream("qualelia.View.selleTro.Resources.move_NS_Y2.cur");
                MoveVertY2 = new Cursor(resource);
                resource = myAssembly.GetManifestResourceStream("qualelia.View.selleTro.Resources.move_WE_X1.cur");
                MoveHorX1 = new Cursor(resource);
                resource = myAssembly.GetManifestResourceStream("qualelia.View.selleTro.Resources.move_WE_X2.cur");
                MoveHorX2 = new Cursor(resource);
                resource = myAssembly.GetManifestResourceStream("qualelia.View.selleTro.Resources.move_WE_Y1.cur");
                MoveHorY1 = new Cursor(resource);
                resource = myAssembly.GetManifestResourceStream("qualelia.View.selleTro.Resources.move_WE_Y2.cur");
                MoveHorY2 = new Cursor(resource);
            }
            catch
            {
                MoveVertX1 = Cursors.SizeNS;
                MoveVertX2 = Cursors.SizeNS;
                MoveVertY1 = Cursors.SizeNS;
                MoveVertY2 = Cursors.SizeNS;
                MoveHorX1 = Cursors.SizeWE;
                MoveHorX2 = Cursors.SizeWE;
                MoveHorY1 = Cursors.SizeWE;
                MoveHorY2 = Cursors.SizeWE;
            }
        }

		private ResourcesSettings()
		{
			this.allowTransparant = true;
		}

		/// <summary>
		/// Copies every field, but rebuilds the font with new Font(font, style) and clones the
		/// curve colour array, so changing or disposing the copy leaves this instance intact.
		/// Requires font and curveColors to be set.
		/// </summary>
		public ResourcesSettings Clone()
		{
			return new ResourcesSettings()
			{
				plrHost = this.plrHost,
				backColor = this.backColor,
				foreColor = this.foreColor,
				chartColor = this.chartColor,
				gridColor = this.gridColor,
				allowTransparant = this.allowTransparant,
				font = new Font(font, font.Style),
				curveColors = (Color[])curveColors.Clone()
			};
		}

		/// <summary>
		/// Compares the four colours, the font and each curve colour in turn; arrays of different
		/// length give false. allowTransparant and plrHost take no part.
		/// </summary>
		public bool Equals(ResourcesSettings s)
		{
			bool retval = true;

			retval = retval && (s.backColor == this.backColor);
			retval = retval && (s.chartColor == this.chartColor);
			retval = retval && (s.foreColor == this.foreColor);
			retval = retval && (s.gridColor == this.gridColor);

			retval = retval && (s.font.Equals(this.font));

			retval = retval && (s.curveColors.Length == this.curveColors.Length);
			for (int i = 0; (i < s.curveColors.Length) && (i < this.curveColors.Length); ++i)
				retval = retval && (s.curveColors[i] == this.curveColors[i]);

			return retval;
		}

		/// <summary>
		/// Takes the colours and the transparency flag from the print settings and leaves the font
		/// alone. backColor is assigned before the loop because each curve colour is passed through
		/// EnsureVisibility against the new background.
		/// </summary>
		public void ApplyPrintSettings(PrintSettings s)
		{
			backColor = s.BackColor;
			foreColor = s.ForeColor;
			chartColor = s.ChartColor;
			gridColor = s.GridColor;

			for (int i = 0; i < curveColors.Length; ++i)
				curveColors[i] = curveColors[i].EnsureVisibility(backColor);
			allowTransparant = s.AllowTransparent;
		}

		public void Dispose()
		{
			font.Dispose();
		}

		/// <summary>
		/// Reads every value under "Plr" or "Resources", passing a host-specific fallback: dark
		/// colours for the plr host, system control colours otherwise. Curve colours use keys
		/// padded to two digits, so index 3 reads curveColor_03, with DefaultCurveColors[i] as the
		/// fallback; the array always gets NrSupportedColors entries.
		/// </summary>
		public static ResourcesSettings LoadFromRegistry(bool plrHost)
		{
			string key = plrHost ? "Plr" : section;
			var prof = ScopeViewPlugin.Profiler;
			ResourcesSettings s = new ResourcesSettings();

			s.plrHost = plrHost;
			s.backColor = prof.ReadProfileColor(key, "backColor", plrHost ? Color.Black : SystemColors.Control);
			s.foreColor = prof.ReadProfileColor(key, "foreColor", plrHost ? Color.White : Color.Black);
			s.chartColor = prof.ReadProfileColor(key, "chartColor", plrHost ? Color.FromArgb(38, 38, 38) : Color.White);
			s.gridColor = prof.ReadProfileColor(key, "gridColor", plrHost ? Color.DarkGray : Color.LightGray);
			s.font = prof.ReadProfileFont(key, "font", new Font("Arial", 9));

			s.curveColors = new Color[NrSupportedColors];
			for (int i = 0; i < NrSupportedColors; ++i)
				s.curveColors[i] = prof.ReadProfileColor(key, "curveColor_" + i.ToString("00"), DefaultCurveColors[i]);
			return s;
		}

		/// <summary>
		/// Writes under the same key and value names that LoadFromRegistry reads, with curve
		/// colours written for the array's actual length. allowTransparant is not stored.
		/// </summary>
		public void SaveToRegistry()
		{
			var prof = ScopeViewPlugin.Profiler;
			string key = plrHost ? "Plr" : section;
			prof.WriteProfileColor(key, "backColor", backColor);
			prof.WriteProfileColor(key, "foreColor", foreColor);
			prof.WriteProfileColor(key, "chartColor", chartColor);
			prof.WriteProfileColor(key, "gridColor", gridColor);
			prof.WriteProfileFont(key, "font", font);

			for (int i = 0; i < curveColors.Length; ++i)
				prof.WriteProfileColor(key, "curveColor_" + i.ToString("00"), curveColors[i]);
		}

		/// <summary>
		/// Reads the ResourcesSettings child that SaveToXml writes; plrHost and allowTransparant
		/// keep their values. The current font is disposed and replaced, so this object must
		/// already hold one.
		/// </summary>
		public void LoadFromXml(XmlNode xmlIn)
		{
			xmlIn = xmlIn["ResourcesSettings"];
			backColor = xmlIn.LoadElementColor("backColor", Color.White);
			foreColor = xmlIn.LoadElementColor("foreColor", Color.Black);
			chartColor = xmlIn.LoadElementColor("chartColor", Color.White);
			gridColor = xmlIn.LoadElementColor("gridColor", Color.LightGray);
			// The fallback font is disposed unless LoadElementFont returned that same object (a
			// reference comparison), in which case it becomes the new font.
			Font defaultFont = new Font("Arial", 9);
			Font loadedFont = xmlIn.LoadElementFont("font", defaultFont);
			if (loadedFont != defaultFont)
				defaultFont.Dispose();
			font.Dispose();
			font = loadedFont;

			// Every Color descendant is parsed as hexadecimal ARGB, and a non-hex value makes
			// int.Parse throw. The list is then padded from the defaults or cut to
			// NrSupportedColors: 3 stored colours give those 3 plus defaults 3 to 15, while 20
			// stored colours keep the first 16.
			List<Color> list = new List<Color>();
			XmlNodeList nl = xmlIn.SelectNodes("descendant::Color");
			foreach (XmlNode node in nl)
				list.Add(Color.FromArgb(int.Parse(node.InnerText, System.Globalization.NumberStyles.HexNumber)));
			for (int i = list.Count; i < NrSupportedColors; ++i)
				list.Add(DefaultCurveColors[i]);
			if (list.Count > NrSupportedColors)
				list = list.GetRange(0, NrSupportedColors);
			curveColors = list.ToArray();
		}

		/// <summary>
		/// Writes one Color element per curve colour inside CurveColors; the two WriteEndElement
		/// calls close CurveColors and then ResourcesSettings.
		/// </summary>
		public void SaveToXml(XmlTextWriter xmlOut)
		{
			xmlOut.WriteStartElement("ResourcesSettings");
			xmlOut.AddElement("backColor", backColor);
			xmlOut.AddElement("foreColor", foreColor);
			xmlOut.AddElement("chartColor", chartColor);
			xmlOut.AddElement("gridColor", gridColor);
			xmlOut.AddElement("font", font);
			xmlOut.WriteStartElement("CurveColors");
			for (int i = 0; i < curveColors.Length; ++i)
				xmlOut.AddElement("Color", curveColors[i]);
			xmlOut.WriteEndElement();
			xmlOut.WriteEndElement();
		}
	}

	internal class Resources : IDisposable
	{
		//*** helper members ***
		private ResourcesSettings settings;

		//*** drawing resources ***
		public Brush backBrush, chartBrush, foreBrush;
		public Pen forePen, forePenDashed;
		public Pen gridPen;
		public Pen[] curvePens;
		public Brush[] curveBrushes;
		public Brush[] curveFillBrushes;
		public Font textFont;

		//*** unique system resources ***
		private static readonly Color ImageForeColor = Color.Black;
		/// <summary>
		/// Pixels in the bundled bitmaps that exactly equal ImageForeColor or ImageBackColor are
		/// repainted by SetImageColors in the scheme's fore and back colours.
		/// </summary>
		private static readonly Color ImageBackColor = Color.White;
		public static ImageList ToolbarImages;
		public static ImageList SmallToolbarImages;
		public static ImageList StateTrigImages;
		public static ImageList StateScanImages;
		public static ImageList StateAutoImages;
		/// <summary>
		/// These image lists and the four bitmaps below are rebuilt whenever the fore or back
		/// colour changes.
		/// </summary>
		private ImageList triggerMarkerImages;
		private ImageList triggerSlopeImages;
		private ImageList channelTypeImages;
		private Bitmap imSlopes, imTrigMarks, imChanTypes, imOverview;

		#region Properties

		public Color BackColor
		{
			get { return settings.backColor; }
		}

		public Color ChartColor
		{
			get { return settings.chartColor; }
		}

		public Color ForeColor
		{
			get { return settings.foreColor; }
		}

		public Color GridColor
		{
			get { return settings.gridColor; }
		}

		/// <summary>
		/// Returns the stored settings' own array, not a copy, so writing into it alters the stored
		/// colours without rebuilding any pen or brush.
		/// </summary>
		public Color[] CurveColors
		{
			get { return settings.curveColors; }
		}

		//*** util_functions ***
		public int HorLocalWidth(Graphics g)
		{
			// Takes the height of a "0" in the text font plus half its width, both truncated to
			// whole pixels. For example, a 14.6 by 9.3 glyph gives 14 + 9/2 = 18.
			Size s = g.MeasureString("0", this.textFont).ToSize();
			return s.Height + s.Width/2;
		}

		#endregion
		#region Loading/Disposing

		private Resources()
		{
		}

		/// <summary>
		/// Each strip is cut into square images whose side is the strip height, with magenta
		/// treated as transparent; a 160 by 16 strip yields ten 16 by 16 images. Dispose never
		/// releases these shared lists.
		/// </summary>
		static Resources()
		{
			//ToolbarImages
			ToolbarImages = new ImageList();
			ToolbarImages.ColorDepth = ColorDepth.Depth24Bit;
			ToolbarImages.ImageSize = new Size(Properties.Resources.toolbar_large.Height, Properties.Resources.toolbar_large.Height);
			ToolbarImages.TransparentColor = System.Drawing.Color.Magenta;
			ToolbarImages.Images.AddStrip(Properties.Resources.toolbar_large);

			//SmallToolbarImages
			SmallToolbarImages = new ImageList();
			SmallToolbarImages.ColorDepth = ColorDepth.Depth24Bit;
			SmallToolbarImages.ImageSize = new Size(Properties.Resources.toolbar_small.Height, Properties.Resources.toolbar_small.Height);
			SmallToolbarImages.TransparentColor = System.Drawing.Color.Magenta;
			SmallToolbarImages.Images.AddStrip(Properties.Resources.toolbar_small);

			//StateTrigImages
			StateTrigImages = new ImageList();
			StateTrigImages.ColorDepth = ColorDepth.Depth24Bit;
			StateTrigImages.ImageSize = new Size(Properties.Resources.state_trig.Height, Properties.Resources.state_trig.Height);
			StateTrigImages.TransparentColor = System.Drawing.Color.Magenta;
			StateTrigImages.Images.AddStrip(Properties.Resources.state_trig);

			//StateScanImages
			StateScanImages = new ImageList();
			StateScanImages.ColorDepth = ColorDepth.Depth24Bit;
			StateScanImages.ImageSize = new Size(Properties.Resources.state_scan.Height, Properties.Resources.state_scan.Height);
			StateScanImages.TransparentColor = System.Drawing.Color.Magenta;
			StateScanImages.Images.AddStrip(Properties.Resources.state_scan);

			//StateAutoImages
			StateAutoImages = new ImageList();
			StateAutoImages.ColorDepth = ColorDepth.Depth24Bit;
			StateAutoImages.ImageSize = new Size(Properties.Resources.state_auto.Height, Properties.Resources.state_auto.Height);
			StateAutoImages.TransparentColor = System.Drawing.Color.Magenta;
			StateAutoImages.Images.AddStrip(Properties.Resources.state_auto);
		}

		/// <summary>
		/// The three curve arrays have equal length because ApplySettings creates them together.
		/// Only valid after ApplySettings has run.
		/// </summary>
		public void Dispose()
		{
			backBrush.Dispose();
			chartBrush.Dispose();
			forePen.Dispose();
			forePenDashed.Dispose();
			foreBrush.Dispose();
			gridPen.Dispose();
			textFont.Dispose();

			for (int i = 0; i < curvePens.Length; ++i)
			{
				curvePens[i].Dispose();
				curveBrushes[i].Dispose();
				curveFillBrushes[i].Dispose();
			}

			triggerSlopeImages.Dispose();
			triggerMarkerImages.Dispose();
			channelTypeImages.Dispose();
			imSlopes.Dispose();
			imTrigMarks.Dispose();
			imChanTypes.Dispose();
			imOverview.Dispose();

			if (settings != null)
			{
				settings.Dispose();
				settings = null;
			}
		}

		/// <summary>
		/// The only way to create an instance. Disposing the settings at the end of the using block
		/// is fine because ApplySettings stored a clone.
		/// </summary>
		public static Resources LoadFromRegistry(bool plrHost)
		{
			Resources res = new Resources();
			using (ResourcesSettings s = ResourcesSettings.LoadFromRegistry(plrHost))
				res.ApplySettings(s);
			return res;
		}

		public void SaveToXml(XmlTextWriter xmlOut)
		{
			settings.SaveToXml(xmlOut);
		}

		/// <summary>
		/// Loads into a clone of the current settings, so plrHost and allowTransparant carry over
		/// and an exception leaves the current settings untouched. ApplySettings clones again, so
		/// the temporary copy is disposed here.
		/// </summary>
		public void LoadFromXml(XmlNode node)
		{
			ResourcesSettings tmpsettings = settings.Clone();
			tmpsettings.LoadFromXml(node);
			ApplySettings(tmpsettings);
			tmpsettings.Dispose();
		}
		#endregion

		public ResourcesSettings Settings
		{
			get { return settings; }
		}

		#region DrawingResources

		/// <summary>
		/// The first call, when no settings are held, creates every drawing object. Later calls
		/// compare old and new values field by field and replace only the changed objects,
		/// disposing each old one first. The stored settings are swapped for a clone only at the
		/// end, because every comparison needs the old values.
		/// </summary>
		public void ApplySettings(ResourcesSettings newSettings)
		{
			if (settings == null)
			{
				settings = newSettings.Clone();

				backBrush = new SolidBrush(settings.backColor);
				chartBrush = new SolidBrush(settings.chartColor);
				forePen = new Pen(settings.foreColor);
				forePenDashed = new Pen(settings.foreColor);
				forePenDashed.DashPattern = new float[2] { 6, 5 };
				foreBrush = new SolidBrush(settings.foreColor);
				gridPen = new Pen(settings.gridColor);
				textFont = new Font(settings.font, settings.font.Style);

				curvePens = new Pen[settings.curveColors.Length];
				curveBrushes = new Brush[settings.curveColors.Length];
				curveFillBrushes = new Brush[settings.curveColors.Length];
				for (int i = 0; i < settings.curveColors.Length; ++i)
				{
					curvePens[i] = new Pen(settings.curveColors[i]);
					curveBrushes[i] = new SolidBrush(settings.curveColors[i]);
					// Fills use the curve colour at alpha 164 of 255, about 64% opaque.
					curveFillBrushes[i] = new SolidBrush(Color.FromArgb(164, settings.curveColors[i]));
				}

				triggerSlopeImages = new ImageList();
				triggerSlopeImages.TransparentColor = Color.Magenta;
				triggerSlopeImages.ColorDepth = ColorDepth.Depth24Bit;

				triggerMarkerImages = new ImageList();
				triggerMarkerImages.TransparentColor = Color.Magenta;
				triggerMarkerImages.ColorDepth = ColorDepth.Depth24Bit;

				channelTypeImages = new ImageList();
				channelTypeImages.TransparentColor = Color.Magenta;
				channelTypeImages.ColorDepth = ColorDepth.Depth24Bit;

				// The image lists must exist before this call, which recolours every trigger,
				// slope, channel type and overview image.
				SetImagesColor(newSettings.foreColor, newSettings.backColor);
			}
			else
			{
				if (settings.backColor != newSettings.backColor)
				{
					backBrush.Dispose();
					backBrush = new SolidBrush(newSettings.backColor);
				}
				if (settings.foreColor != newSettings.foreColor)
				{
					forePen.Dispose();
					forePen = new Pen(newSettings.foreColor);
					forePenDashed.Dispose();
					forePenDashed = new Pen(newSettings.foreColor);
					forePenDashed.DashPattern = new float[2] { 6, 5 };
					foreBrush.Dispose();
					foreBrush = new SolidBrush(newSettings.foreColor);
				}
				if (settings.backColor != newSettings.backColor || settings.foreColor != newSettings.foreColor)
					SetImagesColor(newSettings.foreColor, newSettings.backColor);
				if (settings.chartColor != newSettings.chartColor)
				{
					chartBrush.Dispose();
					chartBrush = new SolidBrush(newSettings.chartColor);
				}
				if (settings.gridColor != newSettings.gridColor)
				{
					gridPen.Dispose();
					gridPen = new Pen(newSettings.gridColor);
				}
				if (!settings.font.Equals(newSettings.font))
				{
					textFont.Dispose();
					textFont = new Font(newSettings.font, newSettings.font.Style);
				}

				// The current arrays are indexed with the new settings' length, so the new
				// settings must not have more curve colours than the current ones. Both loaders
				// always produce NrSupportedColors.
				for (int i = 0; i < newSettings.curveColors.Length; ++i)
				{
					if (settings.curveColors[i] != newSettings.curveColors[i])
					{
						curvePens[i].Dispose();
						curvePens[i] = new Pen(newSettings.curveColors[i]);
						curveBrushes[i].Dispose();
						curveBrushes[i] = new SolidBrush(newSettings.curveColors[i]);
					}
					// Fill brushes are rebuilt on every call, so a change of allowTransparant
					// alone takes effect: an opaque lightened colour when it is off, alpha 164
					// when it is on.
					if (!newSettings.allowTransparant)
					{
						curveFillBrushes[i].Dispose();
						curveFillBrushes[i] = new SolidBrush(newSettings.curveColors[i].Lighten());
					}
					else
					{
						curveFillBrushes[i].Dispose();
						curveFillBrushes[i] = new SolidBrush(Color.FromArgb(164, newSettings.curveColors[i]));
					}
				}

				settings.Dispose();
				settings = newSettings.Clone();
			}
		}

		public int TrigMarkImageLength
		{
			get { return triggerMarkerImages.ImageSize.Height; }
		}

		/// <summary>
		/// Index = 4 for any alignment other than Horizontal, + 2 for any position other than
		/// BottomRight, + 1 for half. Vertical, BottomRight, half gives 4 + 0 + 1 = 5, so the
		/// marker strip needs at least eight images.
		/// </summary>
		public Image GetImageTriggerMarker(Alignment al, Position pos, bool half)
		{
			int i = 0;
			i += (al == Alignment.Horizontal) ? 0 : 4;
			i += (pos == Position.BottomRight) ? 0 : 2;
			return triggerMarkerImages.Images[half ? (i + 1) : i];
		}

		public int TrigSlopeImageLength
		{
			get { return triggerSlopeImages.ImageSize.Height; }
		}

		public Image GetImageTriggerSlope(TriggerSlope slope)
		{
			return triggerSlopeImages.Images[(int)slope];
		}

		/// <summary>
		/// Analog maps to image 0 and Integer to image 1; any other type returns null.
		/// </summary>
		public Image GetImageChannelType(qualelia.Client.Data.ChannelType type)
		{
			if (type == qualelia.Client.Data.ChannelType.Analog)
				return channelTypeImages.Images[0];
			if (type == qualelia.Client.Data.ChannelType.Integer)
				return channelTypeImages.Images[1];
			return null;
		}

		public Image OverViewTrigImage
		{
			get { return imOverview; }
		}

		/// <summary>
		/// Copies each source bitmap into a new Bitmap this instance owns, disposing the previous
		/// copy. Only the overview has its magenta made transparent beforehand, since the other
		/// three go into image lists that treat magenta as transparent. The lists are then cleared
		/// and refilled with square images sized by strip height.
		/// </summary>
		private void SetImagesColor(Color foreColor, Color backColor)
		{
			//load images
			if (imSlopes != null)
				imSlopes.Dispose();
			using (Bitmap src = Properties.Resources.trigger_slopes)
				imSlopes = new Bitmap(src);
			if (imTrigMarks != null)
				imTrigMarks.Dispose();
			using (Bitmap src = Properties.Resources.trigger_markers)
				imTrigMarks = new Bitmap(src);
			if (imChanTypes != null)
				imChanTypes.Dispose();
			using (Bitmap src = Properties.Resources.channel_types)
				imChanTypes = new Bitmap(src);
			if (imOverview != null)
				imOverview.Dispose();
			using (Bitmap src = Properties.Resources.overview_trig)
				imOverview = new Bitmap(src);
			imOverview.MakeTransparent(Color.Magenta);

			//colour images
			SetImageColors(imSlopes, backColor, foreColor);
			SetImageColors(imTrigMarks, backColor, foreColor);
			SetImageColors(imChanTypes, backColor, foreColor);
			SetImageColors(imOverview, backColor, foreColor);

			//create imagelists
			triggerSlopeImages.Images.Clear();
			triggerMarkerImages.Images.Clear();
			channelTypeImages.Images.Clear();

			triggerSlopeImages.ImageSize = new Size(imSlopes.Height, imSlopes.Height);
			triggerSlopeImages.Images.AddStrip(imSlopes);

			triggerMarkerImages.ImageSize = new Size(imTrigMarks.Height, imTrigMarks.Height);
			triggerMarkerImages.Images.AddStrip(imTrigMarks);

			channelTypeImages.ImageSize = new Size(imChanTypes.Height, imChanTypes.Height);
			channelTypeImages.Images.AddStrip(imChanTypes);
		}

		/// <summary>
		/// Compares exact ARGB values, so only opaque pure black becomes fore and opaque pure white
		/// becomes back; anti-aliased greys stay as they are.
		/// </summary>
		private void SetImageColors(System.Drawing.Bitmap b, Color back, Color fore)
		{
			int argb = 0;
			for (int x = 0; x < b.Width; ++x)
			{
				for (int y = 0; y < b.Height; ++y)
				{
					argb=b.GetPixel(x,y).ToArgb();
					if (argb == ImageForeColor.ToArgb())
						b.SetPixel(x, y, fore);
					else if (argb == ImageBackColor.ToArgb())
						b.SetPixel(x, y, back);
				}
			}
		}
		#endregion
	}
}
