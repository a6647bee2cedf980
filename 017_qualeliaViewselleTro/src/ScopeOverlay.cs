/*
 * Draws the movable overlays on a scope chart: a trigger point, a trigger mark on the base axis, a
 * trigger mark on the value axis, two base-axis markers, two value-axis markers and a text box
 * showing the time and frequency spacing of the base markers. Each item is a window from one
 * OverlayWindowManager on the chart, whose bounds are recalculated from the ScopeManager's trigger
 * and marker settings and the cached axis layout. UpdateLayout must run before any bounds
 * calculation, since every calculation switches on the cached alignment and positions;
 * UpdateOverlays does this in order. Mouse handling first hit-tests a point with InMovableOverlay,
 * then feeds pixel positions of a drag to MoveOverlay, which writes the new fraction or value back
 * into the settings and recalculates the affected overlays. OnMouseUp releases the graphics that
 * the hit test opens for a trigger-base drag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using qualelia.Utility;
using qualelia.View.Utility;

namespace qualelia.View.selleTro
{
	/// <summary>
	/// A ScopeOverlay has overlays for the ScopeView's triggerline and -point, and for
	/// the interaction area of the trigger and the markers.
	/// </summary>
	internal class ScopeOverlay : IDisposable
	{
		#region local types

		/// <summary>
		/// One draggable marker: a dashed line with a filled handle rectangle at each end, drawn in
		/// its own overlay window. CalcVertMarker or CalcHorMarker fills in the line, the handles
		/// and the window bounds, and InMovableOverlay hit-tests the handles.
		/// </summary>
		private class MarkerData
		{
			private ScopeOverlay manager;

			public Point[] line;
			public Rectangle[] handles;
			public OverlayWindow overlay;

			public MarkerData(ScopeOverlay manager)
			{
				this.manager = manager;
				line = new Point[2];
				handles = new Rectangle[2];
				// The window starts with empty bounds and stays that way until a Calc*Marker
				// method sets them; the paint handler is bound to this instance, so each marker
				// draws only its own line and handles.
				overlay = manager.overlayManager.CreateOverlayWindow(Rectangle.Empty, new System.Windows.Forms.PaintEventHandler(this.Paint));
			}

			/// <summary>
			/// Draws both handles and then the line, using the brush and dashed pen that the owning
			/// ScopeOverlay's ScopeManager provides. Print also calls this directly with a printer
			/// graphics.
			/// </summary>
			public void Paint(object sender, PaintEventArgs e)
			{
				Brush foreBrush = manager.scopeManager.Res.foreBrush;
				Pen forePenDashed = manager.scopeManager.Res.forePenDashed;

				e.Graphics.FillRectangle(foreBrush, handles[0]);
				e.Graphics.FillRectangle(foreBrush, handles[1]);
				e.Graphics.DrawLine(forePenDashed, line[0], line[1]);
			}
		}
		#endregion

		private ScopeManager scopeManager;

		private OverlayWindowManager overlayManager;
		/// <summary>
		/// Trigger point, trigger mark on the base axis and trigger mark on the value axis; their
		/// paint handlers draw the images held in trigImage, trigMarkBaseImage and
		/// trigMarkValueImage.
		/// </summary>
		private OverlayWindow olwTrigPoint, olwTrigBase, olwTrigValue;
		private MarkerData[] markersBase, markersValue;
		private StringFormat textFormat;
		private OverlayWindow olwMarkersBaseText;
		/// <summary>
		/// Text lines drawn in olwMarkersBaseText; CalcMarkerBaseText fills them and
		/// PaintOlwBaseText draws them.
		/// </summary>
		private string markerBaseTextMs, markerBaseTextHz;

		private System.Drawing.Image trigImage;
		private System.Drawing.Image trigMarkBaseImage, trigMarkValueImage;
		/// <summary>
		/// Set by EnterInteractionMode; they pick which trigger marks InteractionUpdate
		/// recalculates.
		/// </summary>
		private bool baseInteracting, valueInteracting;

		/// <summary>
		/// Graphics on the base axis control, created when InMovableOverlay hits the trigger base
		/// mark, passed to the axis on every trigger-base drag step and disposed by OnMouseUp.
		/// </summary>
		private Graphics bAxisGfx;

		/// <summary>
		/// Middle pixel of each marker line along its own direction, as returned by
		/// CalcVertMarker/CalcHorMarker; index 0 and 1 match the first and second marker.
		/// </summary>
		private int[] markersBasePix = new int[2];
		private int[] markersValuePix = new int[2];

		// cached layout information, for testing changes
		private Position basePos;
		/// <summary>
		/// Written only by UpdateLayout; every bounds, cursor and alignment calculation switches on
		/// these, so they must be set before the first calculation.
		/// </summary>
		private Alignment baseAlign;
		private Position trigValuePos;
		/// <summary>
		/// A vertical marker's handle is 3 pixels wide and 10 high; horizontal markers use the same
		/// values swapped. The handle height also offsets the marker text from the chart edge.
		/// </summary>
		private const int MARKER_HANDLE_WIDTH = 3;
		private const int MARKER_HANDLE_HEIGHT = 10;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="scopeManager">the ScopeManager of this scopeview</param>
		public ScopeOverlay(ScopeManager scopeManager)
		{
			this.scopeManager = scopeManager;

			// The manager starts hidden; UpdateOverlays shows it only when the scope is active and
			// its view is not hidden.
			overlayManager = new OverlayWindowManager(scopeManager.Chart);
			overlayManager.Visible = false;

			// trigger stuff
			olwTrigPoint = overlayManager.CreateOverlayWindow(Rectangle.Empty,
				new System.Windows.Forms.PaintEventHandler(this.PaintOlwTrigPoint));
			olwTrigBase = overlayManager.CreateOverlayWindow(Rectangle.Empty,
				new System.Windows.Forms.PaintEventHandler(this.PaintOlwTrigBase));
			olwTrigValue = overlayManager.CreateOverlayWindow(Rectangle.Empty,
				new System.Windows.Forms.PaintEventHandler(this.PaintOlwTrigValue));

			// Markers
			markersBase = new MarkerData[2];
			// Two base markers and, further down, two value markers; the fixed index 0/1 maps to
			// the settings' first and second marker fractions.
			markersBase[0] = new MarkerData(this);
			markersBase[1] = new MarkerData(this);

			// marker text
			textFormat = new StringFormat();
			// Centre alignment lets PaintOlwBaseText pass the box's horizontal middle as the x
			// coordinate of both strings.
			textFormat.Alignment = StringAlignment.Center;
			// Empty until CalcMarkerBaseText runs.
			markerBaseTextMs = markerBaseTextHz = "";
			olwMarkersBaseText = overlayManager.CreateOverlayWindow(Rectangle.Empty,
				new PaintEventHandler(this.PaintOlwBaseText));

			// value markers
			markersValue = new MarkerData[2];
			markersValue[0] = new MarkerData(this);
			markersValue[1] = new MarkerData(this);
		}

		#region Interactive Mode

		/// <summary>
		/// Indicates that a mouseclick is performed on an axis.
		/// Enables the interactive functionality on overlays
		/// that are linked to that axis, disables interactive
		/// functionality on other overlays.
		/// </summary>
		/// <param name="axis">the clicked axis</param>
		public void EnterInteractionMode(Axis axis)
		{
			// Each flag is set by its own comparison, so if one axis is both the base axis and the
			// trigger axis, both flags become true.
			baseInteracting = (axis == scopeManager.BaseAxis);
			valueInteracting = (axis == scopeManager.Trigger.TriggerAxis);
		}

		/// <summary>
		/// Disables all interactivity caused by EnterInteractionMode.
		/// </summary>
		public void LeaveInteractionMode()
		{
			baseInteracting = valueInteracting = false;
		}

		/// <summary>
		/// Tells if the manager is in intearctive mode.
		/// </summary>
		public bool InInteractionMode
		{
			get { return baseInteracting || valueInteracting; }
		}

		/// <summary>
		/// Should be called after zooming of one of the axis has occurred.
		/// Updates the triggeroverlay.
		/// </summary>
		public void InteractionUpdate()
		{
			// Recalculates only the trigger marks on the axis that EnterInteractionMode recorded;
			// with both flags false, only the trigger point bounds are recalculated, and only
			// while the scope is active.
			UpdateTriggerOverlays(baseInteracting, valueInteracting);
		}
		#endregion

		/// <summary>
		/// Sets the image for the trigger
		/// </summary>
		public System.Drawing.Image TriggerImage
		{
			set
			{
				// UpdateTriggerOverlays below compares trigImage with the trigger's own image and
				// replaces it if they differ, so the value kept is the one held by
				// scopeManager.Trigger.
				trigImage = value;
				UpdateTriggerOverlays(false, false);
				olwTrigPoint.Invalidate();
			}
		}

		#region Update/Calculation methods

		/// <summary>
		/// Updates all overlays.
		/// </summary>
		public void UpdateOverlays()
		{
			if (scopeManager.Active)
			{
				// The layout cache goes first because every following calculation reads baseAlign,
				// basePos and trigValuePos.
				UpdateLayout();
				UpdateTriggerOverlays(true, true);
				UpdateMarkerValueOverlays();
				UpdateMarkerBaseOverlays();
				UpdateMarkerBaseText();
			}

			// The manager is hidden first, so the following assignment always starts from false,
			// then shown only for an active, not hidden view; UpdatePosition then runs whether or
			// not anything was recalculated.
			overlayManager.Visible = false;
			overlayManager.Visible = scopeManager.Active && !scopeManager.View.Hidden;
			overlayManager.UpdatePosition();
		}

		/// <summary>
		/// Returns the array itself, so callers read values that later marker calculations
		/// overwrite in place.
		/// </summary>
		public int[] MarkersBasePix
		{
			get { return markersBasePix; }
		}

		public int[] MarkersValuePix
		{
			get { return markersValuePix; }
		}
		#endregion

		#region update/calc triggeroverlays
		/// <summary>
		/// updates the cached alignment and Position variables for testing changes in
		/// axis layout.
		/// </summary>
		public void UpdateLayout()
		{
			// Only the base axis position and alignment and the trigger axis position are cached;
			// the value axis alignment is always derived by flipping baseAlign.
			basePos = scopeManager.BaseAxis.Layout.Pos;
			baseAlign = scopeManager.BaseAxis.Layout.Align;
			trigValuePos = scopeManager.Trigger.TriggerAxis.Layout.Pos;
		}


		/// <summary>
		/// Updates the triggeroverlays.
		/// The overlays are calculated only when an update of the base-axis is
		/// requested, or an axis is zoomed or axis-aspects are changed.
		/// </summary>
		/// <param name="baseOverlays">indicates if the baseoverlays should be recalculated</param>
		/// <param name="valueOverlays">indicates if the valueoverlays should be recalculated</param>
		public void UpdateTriggerOverlays(bool baseOverlays, bool valueOverlays)
		{
			// check trigmark change
			if (trigImage != scopeManager.Trigger.TriggerImage)
			{
				// Picks up a changed trigger image by reference comparison and repaints the point
				// with it.
				trigImage = scopeManager.Trigger.TriggerImage;
				olwTrigPoint.Invalidate();
			}

			// triggerpoint should only be visible when time is the base type
			olwTrigPoint.Visible = (scopeManager.BaseAxis.Mode == AxisBaseMode.Time);

			// base and value overlays should only be visible when the base axis is not zoomed
			bool valueOverlayMode = !scopeManager.BaseAxis.IsZoomed;
			// The base mark also needs time mode, so it is the stricter of the two; for example,
			// an unzoomed base axis in another mode shows the value mark but not the base mark.
			bool baseOverlayMode = valueOverlayMode && scopeManager.BaseAxis.Mode == AxisBaseMode.Time;

			// While inactive, only visibility is updated and earlier bounds stay as they were.
			if (scopeManager.Active)
				// recalculate bounds
				CalcTriggerBounds(baseOverlayMode && baseOverlays, valueOverlayMode && valueOverlays);

			olwTrigBase.Visible  = baseOverlayMode;
			olwTrigValue.Visible = valueOverlayMode;
		}
		#endregion

		#region update/calc markeroverlays

		private void UpdateMarkerBaseOverlays()
		{
			bool show = scopeManager.MarkerSettings.showBaseMarkers;
			if (show)
				CalcMarkerBaseBounds();

			markersBase[0].overlay.Visible = show;
			markersBase[1].overlay.Visible = show;
		}

		private void UpdateMarkerValueOverlays()
		{
			bool show = scopeManager.MarkerSettings.showValueMarkers;
			if (show)
				CalcMarkerValueBounds();

			markersValue[0].overlay.Visible = show;
			markersValue[1].overlay.Visible = show;
		}

		public void UpdateMarkerBaseText()
		{
			bool show = (scopeManager.MarkerSettings.showBaseMarkers &&
				scopeManager.BaseAxis.Mode == AxisBaseMode.Time);

			if (show)
			{
				CalcMarkerBaseText();
				olwMarkersBaseText.Invalidate();
			}
			olwMarkersBaseText.Visible = show;
		}
		#endregion

		#region calc helpers
		/// <summary>
		/// Updates the bounds of the trigger overlays.
		/// </summary>
		/// <param name="calcBaseMark">indicates if the trigger Base overlay should be calculated</param>
		/// <param name="calcValueMark">indicates if the trigger Value overlay should be calculated</param>
		private void CalcTriggerBounds(bool calcBaseMark, bool calcValueMark)
		{
			// calculate needed pixels
			int pixel_base = scopeManager.BaseAxis.TransformToPixel(scopeManager.Trigger.FctMemLength);
			int pixel_value = scopeManager.Trigger.TriggerAxis.TransformToPixelValue(scopeManager.Trigger.Value);

			// dimensions of triggermarks
			int trigMarkLength = scopeManager.Res.TrigMarkImageLength;
			int trigOffset = trigMarkLength / 2;

			// calc triggerpoint
			switch (baseAlign)
			{
				case Alignment.Horizontal:
				{
					olwTrigPoint.Bounds = new Rectangle(
						pixel_base - trigImage.Width/2, pixel_value - trigImage.Width/2,
						trigImage.Width, trigImage.Width);
					break;
				}
				default:
				{
					olwTrigPoint.Bounds = new Rectangle(
						pixel_value - trigImage.Width / 2, pixel_base - trigImage.Width / 2,
						trigImage.Width, trigImage.Width);
					break;
				}
			}

			// Set by each mark's own test and passed to the resource lookup, which returns the
			// image variant for a mark pushed to the edge.
			bool overflow;

			#region calc triggerBase

			if (calcBaseMark)
			{
				// Worked case for a horizontal base with trigMarkLength 10 (offset 5) and a chart
				// from 0 to 200: pixels from 3 to 196 are in range; a pixel of -20 sets overflow
				// and is clamped to 3, so the mark's X becomes -2.
				Rectangle chartRect = scopeManager.Chart.ClientRectangle;

				// test for overflow
				switch (baseAlign)
				{
					case Alignment.Horizontal:
						overflow = pixel_base < chartRect.Left + trigOffset - 2 ||
							pixel_base > chartRect.Right - trigOffset + 1;
						break;
					default:
						overflow = pixel_base < chartRect.Top + trigOffset - 2 ||
							pixel_base > chartRect.Bottom - trigOffset + 1;
						break;
				}

				// correct overflow
				switch (baseAlign)
				{
					case Alignment.Horizontal:
						if (pixel_base < chartRect.Left + trigOffset - 2)
							pixel_base = chartRect.Left + trigOffset - 2;
						else if (pixel_base > chartRect.Right - trigOffset + 1)
							pixel_base = chartRect.Right - trigOffset + 1;
						break;
					default:
						if (pixel_base < chartRect.Top + trigOffset - 2)
							pixel_base = chartRect.Top + trigOffset - 2;
						else if (pixel_base > chartRect.Bottom - trigOffset + 1)
							pixel_base = chartRect.Bottom - trigOffset + 1;
						break;
				}

				// get image
				trigMarkBaseImage = scopeManager.Res.GetImageTriggerMarker(baseAlign, basePos, overflow);

				switch(baseAlign)
				{
					case Alignment.Horizontal:
						// The mark lies along the chart edge on the axis's side: the top or left
						// edge for Position.TopLeft, otherwise flush with the opposite edge by
						// subtracting the mark length.
						olwTrigBase.Bounds = new Rectangle(pixel_base - trigOffset,
							basePos == Position.TopLeft ? chartRect.Top : chartRect.Bottom-trigMarkLength,
							trigMarkLength, trigMarkLength);
						break;
					default:
						olwTrigBase.Bounds = new Rectangle(basePos == Position.TopLeft ? chartRect.Left : chartRect.Right - trigMarkLength, 
							pixel_base - trigOffset,
							trigMarkLength, trigMarkLength);
						break;
				}
				olwTrigBase.Invalidate();
			}
			#endregion

			#region calc triggerValue
			// Same clamping as the base mark, but along the perpendicular direction: the vertical
			// range when the base axis is horizontal, otherwise the horizontal range.
			if (calcValueMark)
			{
				Rectangle chartRect = scopeManager.Chart.ClientRectangle;

				// test for overflow
				switch (baseAlign)
				{
					case Alignment.Horizontal:
						overflow = pixel_value < chartRect.Top + trigOffset - 2 ||
							pixel_value > chartRect.Bottom - trigOffset + 1;
						break;
					default:
						overflow = pixel_value < chartRect.Left + trigOffset - 2 ||
							pixel_value > chartRect.Right - trigOffset + 1;
						break;
				}

				// correct overflow
				switch (baseAlign)
				{
					case Alignment.Horizontal:
						if (pixel_value < chartRect.Top + trigOffset - 2)
							pixel_value = chartRect.Top + trigOffset - 2;
						else if (pixel_value > chartRect.Bottom - trigOffset + 1)
							pixel_value = chartRect.Bottom - trigOffset + 1;
						break;
					default:
						if (pixel_value < chartRect.Left + trigOffset - 2)
							pixel_value = chartRect.Left + trigOffset - 2;
						else if (pixel_value > chartRect.Right - trigOffset + 1)
							pixel_value = chartRect.Right - trigOffset + 1;
						break;
				}

				// transform trigAlign into the Alignment
				Alignment valueAlign = (Alignment)(1 - (int)baseAlign);

				// get image
				trigMarkValueImage = scopeManager.Res.GetImageTriggerMarker(valueAlign,
					trigValuePos, overflow);

				switch(baseAlign)
				{
					case Alignment.Horizontal:
						// With a horizontal base the value mark sits on the left or right edge,
						// chosen by the trigger axis position, at the clamped vertical pixel.
						olwTrigValue.Bounds = new Rectangle(
							trigValuePos == Position.TopLeft ? chartRect.Left : chartRect.Right-trigMarkLength,
							pixel_value - trigOffset,
							trigMarkLength, trigMarkLength);
						break;
					default:
						olwTrigValue.Bounds = new Rectangle(pixel_value - trigOffset,
							trigValuePos == Position.TopLeft ? chartRect.Top : chartRect.Bottom-trigMarkLength, 
							trigMarkLength, trigMarkLength);
						break;
				}
				olwTrigValue.Invalidate();
			}
			#endregion
		}

		private void CalcMarkerBaseBounds()
		{
			ScopeMarkerSettings markSettings = scopeManager.MarkerSettings;

			// Base markers run across the base axis: vertical lines when the base axis is
			// horizontal, horizontal lines otherwise.
			switch (baseAlign)
			{
				case Alignment.Horizontal:
					markersBasePix[0] = CalcVertMarker(markersBase[0], markSettings.fctMarkBase1);
					markersBasePix[1] = CalcVertMarker(markersBase[1], markSettings.fctMarkBase2);
					break;
				default:
					markersBasePix[0] = CalcHorMarker(markersBase[0], markSettings.fctMarkBase1);
					markersBasePix[1] = CalcHorMarker(markersBase[1], markSettings.fctMarkBase2);
					break;
			}
		}

		private void CalcMarkerBaseText()
		{
			// calc text strings
			long time1 = scopeManager.BaseAxis.TransformToTime(markersBasePix[0]);
			long time2 = scopeManager.BaseAxis.TransformToTime(markersBasePix[1]);
			float ms = (time1 > time2 ? time1-time2 : time2-time1) / 10000.0f;
			markerBaseTextMs = ms.ToString() + " ms";
			markerBaseTextHz = ms == 0.0f ? "" : ((1000.0f/ms).ToString() + " Hz");

			#region calc image
			// The box is sized from both measured strings stacked: heights added, width the larger
			// of the two. The temporary graphics is disposed right after measuring.
			Graphics gfx = scopeManager.Chart.CreateGraphics();
			Size sizeMs = Size.Round(gfx.MeasureString(markerBaseTextMs, scopeManager.Res.textFont));
			Size sizeHz = Size.Round(gfx.MeasureString(markerBaseTextHz, scopeManager.Res.textFont));
			sizeMs.Height += sizeHz.Height;
			sizeMs.Width = Math.Max(sizeMs.Width, sizeHz.Width);
			gfx.Dispose();

			int middle;
			// Midpoint of the two markers whatever their order; for example pixels 300 and 100
			// give 100 + 200/2 = 200.
			if (markersBasePix[0] > markersBasePix[1])
				middle = markersBasePix[1] + (markersBasePix[0] - markersBasePix[1])/2;
			else
				middle = markersBasePix[0] + (markersBasePix[1] - markersBasePix[0])/2;

			Rectangle cRect = scopeManager.Chart.ClientRectangle;

			switch(baseAlign)
			{
				case Alignment.Horizontal:
					// The box is centred on the midpoint along the base direction and set
					// MARKER_HANDLE_HEIGHT in from the top edge, or from the left edge when the
					// base is not horizontal.
					olwMarkersBaseText.Bounds = new Rectangle(middle - (sizeMs.Width / 2),
						cRect.Top + MARKER_HANDLE_HEIGHT, sizeMs.Width, sizeMs.Height);
					break;
				default:
					olwMarkersBaseText.Bounds = new Rectangle(cRect.Left + MARKER_HANDLE_HEIGHT,
						middle - (sizeMs.Height / 2), sizeMs.Width, sizeMs.Height);
					break;
			}
			#endregion
		}

		private void CalcMarkerValueBounds()
		{
			ScopeMarkerSettings markSettings = scopeManager.MarkerSettings;

			// Value markers run across the value axis, the reverse of the base marker case.
			switch (baseAlign)
			{
				case Alignment.Horizontal:
					markersValuePix[0] = CalcHorMarker(markersValue[0], markSettings.fctMarkValue1);
					markersValuePix[1] = CalcHorMarker(markersValue[1], markSettings.fctMarkValue2);
					break;
				default:
					markersValuePix[0] = CalcVertMarker(markersValue[0], markSettings.fctMarkValue1);
					markersValuePix[1] = CalcVertMarker(markersValue[1], markSettings.fctMarkValue2);
					break;
			}
		}

		/// <param name="md">the overlaydata</param>
		/// <param name="fctPos">position of this overlay expressed as fraction from its origin (0->1)</param>
		/// <returns>the middlePixel of the line</returns>
		private int CalcVertMarker(MarkerData md, float fctPos)
		{
			// Example: chart Left 0, Width 400 and fctPos 0.25 give pixelX 100; the overlay starts
			// at 99 and is 3 wide, so pixel 100 is its middle column. Its height is
			// chartRect.Bottom.
			Rectangle chartRect = scopeManager.Chart.ClientRectangle;
			// -1 to undraw marker line
			int pixelX = chartRect.Left + (int)Math.Round(fctPos * chartRect.Width);
			Rectangle bounds = new Rectangle(pixelX - 1, chartRect.Top, MARKER_HANDLE_WIDTH, chartRect.Bottom);

			md.handles[0] = new Rectangle(bounds.X, bounds.Y,
				MARKER_HANDLE_WIDTH, MARKER_HANDLE_HEIGHT);
			// The lower handle's Y comes from the overlay height, placing it at the bottom end of
			// the overlay.
			md.handles[1] = new Rectangle(bounds.X, bounds.Height - MARKER_HANDLE_HEIGHT,
				MARKER_HANDLE_WIDTH, MARKER_HANDLE_HEIGHT);

			// The line is set from y 0 to the overlay height at pixelX, while the handles use the
			// overlay's X.
			md.line[0] = new Point(pixelX, 0);
			md.line[1] = new Point(pixelX, bounds.Height);
			md.overlay.Bounds = bounds;

			// middlePixel of line
			return pixelX;
		}

		/// <param name="md">the overlaydata</param>
		/// <param name="fctPos">position of this overlay expressed as fraction from its origin (0->1)</param>
		/// <returns>the middlePixel of the line</returns>
		private int CalcHorMarker(MarkerData md, float fctPos)
		{
			// Same as CalcVertMarker with the axes swapped: a 3-pixel-high strip centred on
			// pixelY, as wide as chartRect.Right, with 10-by-3 handles at the left end and at the
			// right end.
			Rectangle chartRect = scopeManager.Chart.ClientRectangle;
			// -1 to undraw marker line
			int pixelY = chartRect.Top + (int)Math.Round(fctPos * chartRect.Height);
			Rectangle bounds = new Rectangle(chartRect.Left, pixelY - 1, chartRect.Right, MARKER_HANDLE_WIDTH);

			md.handles[0] = new Rectangle(bounds.X, bounds.Y,
				MARKER_HANDLE_HEIGHT, MARKER_HANDLE_WIDTH);
			md.handles[1] = new Rectangle(bounds.Width - MARKER_HANDLE_HEIGHT, bounds.Y,
				MARKER_HANDLE_HEIGHT, MARKER_HANDLE_WIDTH);

			md.line[0] = new Point(0, pixelY);
			md.line[1] = new Point(bounds.Width, pixelY);
			md.overlay.Bounds = bounds;

			// middlePixel of line
			return pixelY;
		}
		#endregion

		#region Paint methodes
		private void PaintOlwTrigPoint(object sender, PaintEventArgs e)
		{
			// draw image directly, converted by overlaywindow (uses color 0 as transparent)
			e.Graphics.DrawImage(trigImage, olwTrigPoint.Bounds);
		}

		private void PaintOlwTrigBase(object sender, PaintEventArgs e)
		{
			// draw image directly, converted by overlaywindow (uses color 0 as transparent)
			e.Graphics.DrawImage(trigMarkBaseImage, olwTrigBase.Bounds);
		}

		private void PaintOlwTrigValue(object sender, PaintEventArgs e)
		{
			// draw image directly, converted by overlaywindow (uses color 0 as transparent)
			e.Graphics.DrawImage(trigMarkValueImage, olwTrigValue.Bounds);
		}

		private void PaintOlwBaseText(object sender, PaintEventArgs e)
		{
			// The ms line is drawn at the top of the box and the Hz line at its vertical middle,
			// both centred horizontally through textFormat.
			e.Graphics.DrawString(markerBaseTextMs, scopeManager.Res.textFont, scopeManager.Res.foreBrush,
				olwMarkersBaseText.Bounds.X + olwMarkersBaseText.Bounds.Width / 2,
				olwMarkersBaseText.Bounds.Y, textFormat);
			e.Graphics.DrawString(markerBaseTextHz, scopeManager.Res.textFont, scopeManager.Res.foreBrush,
				olwMarkersBaseText.Bounds.X + olwMarkersBaseText.Bounds.Width / 2,
				olwMarkersBaseText.Bounds.Y + olwMarkersBaseText.Bounds.Height / 2,
				textFormat);
		}

		/// <summary>
		/// prints the overlays to the given graphics
		/// </summary>
		/// <param name="gfx">the graphics to print to</param>
		public void Print(Graphics gfx)
		{
			// Repeats the window painting on one graphics, in the fixed order trigger point, base
			// mark, value mark, base markers, value markers, text. Only items whose windows are
			// visible are drawn, and each is drawn at its current bounds.
			PaintEventArgs e = new PaintEventArgs(gfx, Rectangle.Round(gfx.ClipBounds));
			if (olwTrigPoint.Visible) PaintOlwTrigPoint(this, e);
			if (olwTrigBase.Visible) PaintOlwTrigBase(this, e);
			if (olwTrigValue.Visible) PaintOlwTrigValue(this, e);
			foreach(MarkerData md in markersBase)
				if (md.overlay.Visible) md.Paint(this,e);
			foreach(MarkerData md in markersValue)
				if (md.overlay.Visible) md.Paint(this,e);
			if (olwMarkersBaseText.Visible) PaintOlwBaseText(this, e);
		}
		#endregion

		#region mouse handling

		/// <summary>
		/// Returns the first draggable overlay under the point, checking in order base-marker
		/// handles, value-marker handles, trigger base mark, then the trigger value mark; returns
		/// null when the manager is hidden or nothing is hit. Markers are hit only on their
		/// handles, not along their lines.
		/// </summary>
		public OverlayWindow InMovableOverlay(Point p)
		{
			if (overlayManager.Visible)
			{
				// check markers
				if (scopeManager.MarkerSettings.showBaseMarkers)
				{
					foreach(MarkerData md in markersBase)
						if (md.handles[0].Contains(p) || md.handles[1].Contains(p))
							return md.overlay;
				}

				if (scopeManager.MarkerSettings.showValueMarkers)
				{
					foreach(MarkerData md in markersValue)
						if (md.handles[0].Contains(p) || md.handles[1].Contains(p))
							return md.overlay;
				}

				// check triggers
				if (olwTrigBase.Visible)
				{
					Rectangle bounds = olwTrigBase.Bounds;
					if (bounds.Contains(p))
					{
						// Opened for the drag that follows; MoveOverlay hands it to the axis and
						// OnMouseUp disposes it.
						bAxisGfx = scopeManager.BaseAxis.Control.CreateGraphics();
						return olwTrigBase;
					}
				}
				// The value mark can be dragged only if the trigger allows value changes;
				// InTriggerOverlay still reports it as hit either way.
				if (olwTrigValue.Visible && scopeManager.Trigger.AllowValueChange)
				{
					Rectangle bounds = olwTrigValue.Bounds;
					if (bounds.Contains(p))
						return olwTrigValue;
				}
			}
			return null;
		}

		/// <summary>
		/// Reports whether the point lies on any visible trigger item, including the trigger point,
		/// which InMovableOverlay does not treat as movable. The point is checked last, so its test
		/// decides the result when neither mark is hit.
		/// </summary>
		public bool InTriggerOverlay(Point p)
		{
			if (overlayManager.Visible)
			{
				if (olwTrigBase.Visible)
				{
					Rectangle bounds = olwTrigBase.Bounds;
					if (bounds.Contains(p))
						return true;
				}
				if (olwTrigValue.Visible)
				{
					Rectangle bounds = olwTrigValue.Bounds;
					if (bounds.Contains(p))
						return true;
				}
				if (olwTrigPoint.Visible)
				{
					return olwTrigPoint.Bounds.Contains(p);
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// Items along the base axis get the cursor for the base direction, items along the value
		/// axis get the perpendicular one; a null or unknown overlay returns null.
		/// </summary>
		public Cursor GetCursor(OverlayWindow olw)
		{
			if (olw != null)
			{
				if (olw == olwTrigBase)
				{
					switch(baseAlign)
					{
						case Alignment.Horizontal:
							return Cursors.SizeWE;
						default:
							return Cursors.SizeNS;
					}
				}

				if (olw == olwTrigValue)
				{
					switch(baseAlign)
					{
						case Alignment.Horizontal:
							return Cursors.SizeNS;
						default:
							return Cursors.SizeWE;
					}
				}

				if (olw == markersBase[0].overlay)
				{
					switch(baseAlign)
					{
						case Alignment.Horizontal:
							return ResourcesSettings.MoveHorX1;
						default:
							return ResourcesSettings.MoveVertX1;
					}
				}

				if (olw == markersBase[1].overlay)
				{
					switch(baseAlign)
					{
						case Alignment.Horizontal:
							return ResourcesSettings.MoveHorX2;
						default:
							return ResourcesSettings.MoveVertX2;
					}
				}

				if (olw == markersValue[0].overlay)
				{
					switch(baseAlign)
					{
						case Alignment.Horizontal:
							return ResourcesSettings.MoveVertY1;
						default:
							return ResourcesSettings.MoveHorY1;
					}
				}

				if (olw == markersValue[1].overlay)
				{
					switch(baseAlign)
					{
						case Alignment.Horizontal:
							return ResourcesSettings.MoveVertY2;
						default:
							return ResourcesSettings.MoveHorY2;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Base markers and the trigger base mark move along baseAlign; any other overlay,
		/// including null or the trigger point, gets the flipped alignment.
		/// </summary>
		public Alignment GetAlign(OverlayWindow olw)
		{
			if (olw == markersBase[0].overlay || 
				olw == markersBase[1].overlay ||
				olw == olwTrigBase)
				return baseAlign;
			else
				return (Alignment)(1 - (int)baseAlign);
		}

		/// <summary>
		/// pix is the pointer coordinate along the dragged item's axis, as given by GetAlign. Each
		/// branch writes the new position back to the shared settings or trigger, recalculates only
		/// that item's overlays and notifies its dependants.
		/// </summary>
		public void MoveOverlay(OverlayWindow olw, int pix, Keys modifierKeys)
		{
			int markerStopLength = 1;
			ScopeMarkerSettings markSettings = scopeManager.MarkerSettings;

			if (olw == null)
				return;
			
			if (olw == markersBase[0].overlay || olw == markersBase[1].overlay)
			{
				// max is the chart size along the base direction. pix is clamped to 1 through max
				// - 2; for example, with max 400, pix 500 becomes 398 and the fraction 0.995.
				int max = (baseAlign == Alignment.Horizontal) ?
					scopeManager.Chart.Width : scopeManager.Chart.Height;

				// correct overflow
				if (pix < markerStopLength)
					pix = markerStopLength;
				else if (pix >= max - markerStopLength)
					pix = max - markerStopLength - 1;

				float prevFctPos;

				if (olw == markersBase[0].overlay)
				{
					prevFctPos = scopeManager.MarkerSettings.fctMarkBase1;
					scopeManager.MarkerSettings.fctMarkBase1 = (float)pix/max;
				}
				else
				{
					prevFctPos = scopeManager.MarkerSettings.fctMarkBase2;
					scopeManager.MarkerSettings.fctMarkBase2 = (float)pix/max;
				}

				// Shift moves the partner marker by the same delta so the spacing is kept.
				// Example: dragging marker 1 from 0.25 to 0.30 moves marker 2 from 0.60 to 0.65.
				// If the partner would pass minX or 1 - minX, it is pinned there and the dragged
				// marker is pulled back by the excess.
				if ((modifierKeys & Keys.Shift) != 0)
				{
					float minX = (float)markerStopLength/max;

					if (olw == markersBase[0].overlay)
					{
						markSettings.fctMarkBase2 -= prevFctPos - markSettings.fctMarkBase1;

						if (markSettings.fctMarkBase2 < minX)
						{
							markSettings.fctMarkBase1 += minX - markSettings.fctMarkBase2;
							markSettings.fctMarkBase2 = minX;
						}
						else if (markSettings.fctMarkBase2 > 1 - minX)
						{
							markSettings.fctMarkBase1 -= markSettings.fctMarkBase2 - (1 - minX);
							markSettings.fctMarkBase2 = 1 - minX;
						}
					}
					else
					{
						markSettings.fctMarkBase1 -= prevFctPos - markSettings.fctMarkBase2;

						if (markSettings.fctMarkBase1 < minX)
						{
							markSettings.fctMarkBase2 += minX - markSettings.fctMarkBase1;
							markSettings.fctMarkBase1 = minX;
						}
						else if (markSettings.fctMarkBase1 > 1 - minX)
						{
							markSettings.fctMarkBase2 -= markSettings.fctMarkBase1 - (1 - minX);
							markSettings.fctMarkBase1 = 1 - minX;
						}
					}
				}

				// The text is recalculated after the markers because it reads the marker pixels
				// that UpdateMarkerBaseOverlays has just stored.
				UpdateMarkerBaseOverlays();
				UpdateMarkerBaseText();
				scopeManager.View.SignalGrid.UpdateBaseMarkerValues();
			}
			else if (olw == markersValue[0].overlay || olw == markersValue[1].overlay)
			{
				// The value direction is perpendicular to the base, so max is the chart height for
				// a horizontal base. Here pix is clamped to 1 through max - 1.
				int max = (baseAlign == Alignment.Horizontal) ?
					scopeManager.Chart.Height : scopeManager.Chart.Width;

				// correct overflow
				if (pix < markerStopLength)
					pix = markerStopLength;
				else if (pix > max - markerStopLength)
					pix = max - markerStopLength;

				float prevFctPos;

				if (olw == markersValue[0].overlay)
				{
					prevFctPos = scopeManager.MarkerSettings.fctMarkValue1;
					scopeManager.MarkerSettings.fctMarkValue1 = (float)pix/max;
				}
				else
				{
					prevFctPos = scopeManager.MarkerSettings.fctMarkValue2;
					scopeManager.MarkerSettings.fctMarkValue2 = (float)pix/max;
				}

				// Keeps the spacing between the value markers in the same way as the base branch,
				// pinning the partner at the range limit and shifting the dragged marker by the
				// excess.
				if ((modifierKeys & Keys.Shift) != 0)
				{
					float minY = (float) markerStopLength / max;
					float onePixel = 1.0f / max;

					if (olw == markersValue[0].overlay)
					{
						markSettings.fctMarkValue2 -= prevFctPos - markSettings.fctMarkValue1;

						if (markSettings.fctMarkValue2 < minY)
						{
							markSettings.fctMarkValue1 += minY - markSettings.fctMarkValue2;
							markSettings.fctMarkValue2 = minY;
						}
						else if (markSettings.fctMarkValue2 > 1 - minY - onePixel)
						{
							markSettings.fctMarkValue1 -= markSettings.fctMarkValue2 - (1 - minY);
							markSettings.fctMarkValue2 = 1 - minY;
						}
					}
					else
					{
						markSettings.fctMarkValue1 -= prevFctPos - markSettings.fctMarkValue2;

						if (markSettings.fctMarkValue1 < minY)
						{
							markSettings.fctMarkValue2 += minY - markSettings.fctMarkValue1;
							markSettings.fctMarkValue1 = minY;
						}
						else if (markSettings.fctMarkValue1 > 1 - minY)
						{
							markSettings.fctMarkValue2 -= markSettings.fctMarkValue1 - (1 - minY);
							markSettings.fctMarkValue1 = 1 - minY;
						}
					}
				}

				UpdateMarkerValueOverlays();
				scopeManager.View.SignalGrid.UpdateValueMarkerValues();
			}
			else if (olw == olwTrigBase)
			{
				AxisBase axis = scopeManager.BaseAxis;
				// correct overflow is done in Axis.TransformToTime
				long timeToClosingEdge = axis.MaxExtreme - axis.TransformToTime(pix);

				// calc trigPosition in seconds
				scopeManager.Trigger.FctMemLength =
					1 - (float)((double)timeToClosingEdge/axis.MemoryLength);

				// Only the base mark is recalculated; the axis then gets the graphics opened by
				// InMovableOverlay.
				UpdateTriggerOverlays(true, false);

				axis.OnBaseTriggerMoved(bAxisGfx);
			}
			else if (olw == olwTrigValue)
			{
				// The pixel is turned into a scale value through the trigger axis and stored as
				// the trigger value before the value mark is recalculated from it.
				scopeManager.Trigger.Value = (float)scopeManager.Trigger.TriggerAxis.TransformToScaleValue(pix);

				UpdateTriggerOverlays(false, true);
			}
		}

		/// <summary>
		/// Must follow a trigger-base drag so the graphics opened in InMovableOverlay is released;
		/// with no such drag the field is null and this does nothing.
		/// </summary>
		public void OnMouseUp()
		{
			if (bAxisGfx != null)
			{
				bAxisGfx.Dispose();
				bAxisGfx = null;
			}
		}
		#endregion

		#region IDisposable Members
		/// <summary>
		/// Disposes only the overlay manager.
		/// </summary>
		public void Dispose()
		{
			overlayManager.Dispose();
		}

		#endregion

	}
	//end of class
}
