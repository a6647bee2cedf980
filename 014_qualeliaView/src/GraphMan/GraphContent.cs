/*
 * A WinForms control that paints the plot area of one graph (background, optional grid lines,
 * signal curves and optional signal bars) and handles mouse and drag input over it. When the view
 * advances, UpdateContent shifts the existing pixels with ScrollWindowEx and repaints only the
 * exposed strip, while UpdateRange repaints a given range. Each strip is widened by InvalidPixels,
 * stored in scrollRects and painted synchronously through Update(). PaintInternal recognises such
 * a paint by comparing its clip rectangle with the bounds of scrollRects and redraws only those
 * rectangles. Layout comes from the owning Graph through UpdateLayout, and a left-drag draws a
 * zoom rectangle.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using qualelia.View.Utility;
using qualelia.View.Common;
using qualelia.Client.Win32;
using qualelia.Client.Data;

namespace qualelia.View.GraphMan
{
	public class GraphContent : CustomPrintControlChild, IMouseWheelHandler
	{
		/// <summary>
		/// Rectangles to redraw for the current scroll or range update. They are filled just before
		/// a synchronous Update() and cleared right after it, so PaintInternal can tell such a
		/// paint apart from an ordinary one.
		/// </summary>
		internal System.Collections.Generic.List<Rectangle> scrollRects;

		public Graph graph { get { return _graph; } }

		public GraphManager manager{ get { return graph.manager; } }

		public GdiResources gdi { get { return graph.gdi; } }

		public bool ShowFrame { get { return graph.ShowFrame; } }

		/// <summary>
		/// Pixel tolerances for merging region rectangles in ConvertRegionToRectangles; the test is
		/// strict, so coordinates up to 4 pixels apart merge.
		/// </summary>
		private static readonly int HOR_TOLERANCE = 5;
		private static readonly int VER_TOLERANCE = 5;

        /// <summary>
        /// Extra pixels added to each repainted strip on its scrolling side. CalculateInvalidPixels
        /// recomputes it on every resize, and it is at least 1.
        /// </summary>
        protected int InvalidPixels = 1;

		protected int nr;
		protected System.Drawing.Brush backBrush;

		protected Graph _graph;

		/// <summary>
		/// Area of the signal bars in this control's client coordinates; it is zero-sized while
		/// bars are hidden, and several methods test its width or height for that.
		/// </summary>
		protected Rectangle _rectBars;

		public Rectangle rectBars
		{
			get
			{
				return _rectBars;
			}
			set
			{
				_rectBars = value;
			}
		}

		/// <summary>
		/// Plot area in client coordinates; grid lines, zoom start and scrolling are all confined
		/// to it.
		/// </summary>
		protected Rectangle _rectInner;
		public Rectangle rectInner
		{
			get
			{
				return _rectInner;
			}
			set
			{
				_rectInner = value;
			}
		}

        /// <summary>
        /// The rubber band currently drawn on screen as a reversible frame, in client coordinates,
        /// or Empty when none is drawn. bZooming turns true once the drag exceeds 30 pixels in
        /// either direction.
        /// </summary>
        protected Rectangle zoomRect = Rectangle.Empty;
        protected bool bZooming;

		/// <summary>
		/// Set by a left press inside rectInner with no marker under it; OnMouseMove only builds a
		/// zoom rectangle while this is true.
		/// </summary>
		protected bool bStartZoom;

		/// <summary>
		/// Interactive marker being dragged while the mouse is captured; refPoint is the anchor
		/// corner of a zoom drag.
		/// </summary>
		protected Marker dragMarker = null;
        protected Point refPoint = new Point(0, 0);

        /// <summary>
        /// Point the tooltip was last set for; ShowTooltip compares against it to avoid flicker.
        /// </summary>
        private Point toolTipPoint = new Point();

		public GraphContent(Graph graph)
			:base(graph.manager)
		{
			nr = graph.Nr;
			_graph = graph;
			scrollRects = new List<Rectangle>(2);
			// Double-buffered user painting; ResizeRedraw repaints the whole control on every size
			// change.
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			AllowDrop = true;
			// Width and Height are still the defaults here; the real Bounds and rectangles are set
			// by UpdateLayout.
			rectInner = new Rectangle(0, 0, Width, Height);
			rectBars = new Rectangle(0,0,0,0);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The manager keeps this control as its wheel handler while the mouse is over it;
				// the reference is dropped so a disposed control is not left there.
				if (_graph != null && _graph.manager != null && _graph.manager.MouseWheelHandler == this)
				{
					_graph.manager.MouseWheelHandler = null;
				}
				_graph = null;
			}
			base.Dispose (disposing);
		}

		/// <summary>
		/// Takes the graph's rectangles and turns them into this control's bounds plus local
		/// rectangles. Example with bars: inner (50,10,300,200) and bars (350,10,20,200) give a
		/// union (50,10,320,200), so rectInner becomes (0,0,300,200) and rectBars (300,0,20,200).
		/// </summary>
		public void UpdateLayout()
		{
			if (manager.Config.ShowSignalBars)
			{
				//calc diff
				rectInner = graph.rectInner;
				rectBars = graph.rectBars;
 				Rectangle rect = Rectangle.Union(rectInner, rectBars);
				// The fields are offset directly because Rectangle is a struct; calling Offset
				// through the property would change only a returned copy.
				_rectInner.Offset(-rect.X, -rect.Y);
				_rectBars.Offset(-rect.X, -rect.Y);
				Bounds = rect;
			}
			else
			{
				Rectangle rect = graph.rectInner;
				rectInner = new Rectangle(0, 0, rect.Width, rect.Height);
				rectBars = new Rectangle(0, 0, 0, 0);
				Bounds = rect;
			}
		}

		/// <summary>
		/// Uses the manager's brush when there is one, or when the control has no size yet.
		/// Otherwise it builds a gradient over the client rectangle grown by one pixel, at -90
		/// degrees for horizontal layouts and 0 otherwise. Only a previous gradient brush is
		/// disposed here; the manager's brush is not disposed.
		/// </summary>
		public virtual void UpdateGdiResources()
		{
			if (manager.Gdi.brushInnerRect != null || Width == 0 || Height == 0)
			{
				backBrush = manager.Gdi.brushInnerRect;
			}
			else
			{
				float angle = _graph.manager.IsLayoutHorizontal ? -90 : 0;
				Rectangle r = ClientRectangle;
				r.Inflate(1, 1);
				LinearGradientBrush newBackBrush = new LinearGradientBrush(r, Color.White, Color.White, angle);
				// The gradient's actual colour blend comes from the manager's interpolation
				// colours set on this line.
				newBackBrush.InterpolationColors = manager.Gdi.colorInnerRect;
				if (backBrush is LinearGradientBrush)
					backBrush.Dispose();
				backBrush = newBackBrush;
			}
		}

		/// <summary>
		/// The gradient geometry follows the client size, and the repaint margin is recomputed from
		/// the current axis scaling.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			UpdateGdiResources();
            CalculateInvalidPixels();
			base.OnResize (e);
		}

        /// <summary>
        /// Sets the repaint margin used by UpdateRange, UpdateContent and
        /// ConvertRegionToRectangles. On a PlrLengthAxis it is 2, raised to the text font height if
        /// any text channel is present. Otherwise each channel with data contributes (int)(2 *
        /// Timebase * |gain / 10| + 1); for example, Timebase 10 and gain 5 give 2 * 10 * 0.5 + 1 =
        /// 11. Text channels without data contribute the font height. RightToLeft and TopToBottom
        /// layouts add one more pixel.
        /// </summary>
        public void CalculateInvalidPixels()
        {
            InvalidPixels = 1;
			XAxis xAxis = graph.xAxis;
			double gain, offset;
			xAxis.GetScalingFactors(out gain, out offset);
            if (xAxis is PlrLengthAxis)
            {
				//all we need to do here is take into account fonts
				InvalidPixels = 2;
                foreach (YAxis yAxis in graph.yAxises)
                {
                    foreach (ChannelRef chRef in yAxis.channelRefs)
                    {
						if (chRef.IsText)
						{
							InvalidPixels = Math.Max(gdi.fontText.Height, InvalidPixels);
							// This break leaves only the channel loop of the current y axis; the
							// remaining axes are still checked.
							break;
						}
                    }
                }
            }
            else
            {
                gain = Math.Abs(gain / 10.0);
                foreach (YAxis yAxis in graph.yAxises)
                {
                    foreach (ChannelRef chRef in yAxis.channelRefs)
                    {
                        var data = chRef.GetData();
                        if (data != null)
                        {
							double pixelsPer30ms = 2.0 * data.Timebase * gain;
							InvalidPixels = Math.Max((int)(pixelsPer30ms + 1.0), InvalidPixels);
						}
						else if (chRef.IsText)
						{
							InvalidPixels = Math.Max(gdi.fontText.Height, InvalidPixels);
						}
                    }
                }
            }
			if (graph.manager.LayoutType == LayoutType.RightToLeft || graph.manager.LayoutType == LayoutType.TopToBottom)
			{
				InvalidPixels++;
			}
        }

		/// <summary>
		/// Draws a line across rectInner for each major division, at div.Pos measured from the
		/// inner top; minor divisions are skipped and nothing is drawn without a layout.
		/// </summary>
		protected void DrawHorizontalGrid(Graphics g, Axis axis)
		{
			if (axis.layout == null || axis.layout.divisions == null)
			{
				return;
			}
			foreach (Scale.Division div in axis.layout.divisions)
			{
				if (!div.Minor)
				{
					// The line ends at Right - 1 so it stays inside the plot area.
					g.DrawLine(gdi.penGrid, rectInner.Left, rectInner.Top + div.Pos, rectInner.Right - 1, rectInner.Top + div.Pos);
				}
			}
		}

		protected void DrawVerticalGrid(Graphics g, Axis axis)
		{
			if (axis.layout == null || axis.layout.divisions == null)
			{
				return;
			}
			foreach (Scale.Division div in axis.layout.divisions)
			{
				if (!div.Minor)
				{
					g.DrawLine(gdi.penGrid, rectInner.Left + div.Pos, rectInner.Top, rectInner.Left + div.Pos, rectInner.Bottom - 1);
				}
			}
		}
	
        /// <summary>
        /// If FillRectangle throws ArgumentException, the brush is rebuilt and the fill retried
        /// once; a second failure propagates to the caller.
        /// </summary>
        public void DrawBackground(Graphics g)
        {
            if (backBrush == null)
            {
                UpdateGdiResources();
            }
            try
            {
                g.FillRectangle(backBrush, new Rectangle(0,0, Width, Height));
            }
            catch (System.ArgumentException)
            {
                UpdateGdiResources();
                g.FillRectangle(backBrush, new Rectangle(0,0, Width, Height));
            }
        }

		/// <summary>
		/// In a horizontal layout the x axis runs across, so its divisions give vertical lines; in
		/// a vertical layout the roles swap. Only the first y axis supplies grid lines, so yAxises
		/// must not be empty.
		/// </summary>
		public void DrawGridLines(Graphics g)
		{
			if (!manager.Config.ShowGridLines)
			{
			    return;
			}
			if (manager.IsLayoutHorizontal)
			{
			    DrawVerticalGrid(g, graph.xAxis);
				DrawHorizontalGrid(g, graph.yAxises[0]);
			}
			else
			{
				DrawVerticalGrid(g, graph.yAxises[0]);
				DrawHorizontalGrid(g, graph.xAxis);
			}
		}

        /// <summary>
        /// Repaints invRect widened by InvalidPixels on its scrolling side. Example: RightToLeft
        /// with invRect (100,0,10,200) and InvalidPixels 3 gives (97,0,13,200). Empty rectangles
        /// are ignored.
        /// </summary>
        public void UpdateRange(Rectangle invRect)
        {   
            if (invRect.Width == 0 || invRect.Height == 0)
            {
                return;
            }
			RECT updaterRect = new RECT();
			// On non-NT platforms this is true. On NT, GetUpdateRect reports whether the window
			// already has a pending update region.
			bool mustUpdate = Environment.OSVersion.Platform != PlatformID.Win32NT || User32.GetUpdateRect(Handle, ref updaterRect, false);
			switch(_graph.manager.LayoutType)
			{
				case (LayoutType.RightToLeft):
					invRect.X -= InvalidPixels;
					invRect.Width += InvalidPixels;
					break;
				case (LayoutType.LeftToRight):
					invRect.Width += InvalidPixels;
					break;
				case (LayoutType.TopToBottom):
					invRect.Height += InvalidPixels;
					break;
				case (LayoutType.BottomToTop):
					invRect.Y -= InvalidPixels;
					invRect.Height += InvalidPixels;
					break;
			}
            this.Invalidate(invRect);
			if (!mustUpdate)
			{
				// With no paint pending and bars visible, the strip and the bars are painted
				// immediately. The paint's clip bounds then equal GetBoundsScrollRects, so
				// PaintInternal redraws only the strip.
				if (rectBars.Width != 0 && rectBars.Height != 0)
				{
					scrollRects.Clear();
					scrollRects.Add(invRect);
					this.Invalidate(rectBars);
					this.Update();
					scrollRects.Clear();
				}
			}
        }

		/// <summary>
		/// Scrolls the plot by deltaPixels in the layout's direction and repaints only what was
		/// exposed. Non-positive deltas do nothing. A delta larger than Width, or an update region
		/// already pending, leads to a full repaint instead of scrolling over an area still waiting
		/// to be painted.
		/// </summary>
		public void UpdateContent(int deltaPixels)
		{
            if (deltaPixels <= 0)
				return;
			if (Math.Abs(deltaPixels) > Width)
			{
				this.Invalidate();
				return;
			}
			RECT updaterRect = new RECT();
			bool mustUpdate = Environment.OSVersion.Platform != PlatformID.Win32NT || User32.GetUpdateRect(Handle, ref updaterRect, false);
			if (mustUpdate)
			{
				this.Invalidate();
                return;
			}
			int diffX = 0, diffY = 0;
			// RightToLeft moves content left, LeftToRight right, TopToBottom down and BottomToTop
			// up.
			switch(_graph.manager.LayoutType)
			{
				case (LayoutType.RightToLeft):
					diffX = -deltaPixels;
					diffY = 0;
					break;
				case (LayoutType.LeftToRight):
					diffX = deltaPixels;
					diffY = 0;
					break;
				case (LayoutType.TopToBottom):
					diffX = 0;
					diffY = deltaPixels;
					break;
				case (LayoutType.BottomToTop):
					diffX = 0;
					diffY = -deltaPixels;
					break;
			}

			// Both the scroll and clip rectangles are the plot area, so the bar area is not moved.
			// ScrollWindowEx writes the exposed region into hRegion and its bounds into
			// resultRect. Flags 0 means Windows invalidates nothing itself; the code below
			// invalidates the exposed area.
			RECT scroll = rectInner;
			RECT clip = scroll;
			RECT resultRect = scroll;
			Region resultRegion = new Region(scroll);
			System.Drawing.Graphics g = this.CreateGraphics();
            // GetHrgn creates a GDI region handle that must be freed with DeleteObject, which the
            // finally block does together with the managed Region.
            IntPtr hRegion = resultRegion.GetHrgn(g);
			g.Dispose();
			try
			{
                RegionType result = User32.ScrollWindowEx(Handle, diffX, diffY, ref scroll, ref clip, hRegion, ref resultRect, 0);
				// Nothing was exposed or the call failed, so nothing is repainted, not even the
				// bars.
				if (result == RegionType.NULLREGION || result == RegionType.ERROR)
				{
					return;
				}
				if (rectBars.Width > 0)
				{
					this.Invalidate(rectBars);
				}
				scrollRects.Clear();
				// A complex exposed region is split into merged rectangles, already widened, in
				// scrollRects; a simple one falls through to resultRect below.
				if (result == RegionType.COMPLEXREGION)
				{
					ConvertRegionToRectangles(result, hRegion);
				}
				if (scrollRects.Count > 0)
				{
					for(int i = 0; i < scrollRects.Count; i++)
					{
                        this.Invalidate(scrollRects[i]);
					}
					// Update() paints synchronously while scrollRects is still filled, which is
					// what lets PaintInternal restrict itself to these rectangles.
					this.Update();
					scrollRects.Clear();
				}
				else
				{
					// Widens the exposed rectangle by InvalidPixels into the shifted content on
					// its scrolling side. For example, LeftToRight with an exposed strip 0..10 and
					// InvalidPixels 3 repaints 0..13.
					switch(_graph.manager.LayoutType)
					{
						case (LayoutType.RightToLeft):
							resultRect.Left -= InvalidPixels;
							break;
						case (LayoutType.LeftToRight):
							resultRect.Right += InvalidPixels;
							break;
						case (LayoutType.TopToBottom):
							resultRect.Bottom += InvalidPixels;
							break;
						case (LayoutType.BottomToTop):
                            resultRect.Top -= InvalidPixels;
							break;
					}
					scrollRects.Add(resultRect);
					this.Invalidate(resultRect);
					this.Update();
					scrollRects.Clear();
				}
			}
			finally
			{
                Gdi32.DeleteObject(hRegion);
				resultRegion.Dispose();
			}
		}

        /// <summary>
        /// Reads the rectangles of a GDI region, merges pieces that belong to one strip, widens
        /// each by InvalidPixels and appends them to scrollRects. The caller clears scrollRects
        /// beforehand.
        /// </summary>
        protected unsafe void ConvertRegionToRectangles(RegionType rType, IntPtr hRgn)
		{
			RectList rects = new RectList();
			//get all the rectangles
            int bufferLength = Gdi32.GetRegionData(hRgn, 0, IntPtr.Zero);
			// The first GetRegionData call, with a null buffer, returns the byte size needed; the
			// second fills the buffer.
			byte[] rgnDataBuffer = new byte[bufferLength];
			fixed (byte* pRgnData = &rgnDataBuffer[0])
			{
				Gdi32.GetRegionData(hRgn, bufferLength, new IntPtr(pRgnData));
                RGNDATAHEADER* pHeader = (RGNDATAHEADER*)pRgnData;
                int nRectangles = pHeader->nCount;
                // The RGNDATA header is followed, dwSize bytes from its start, by nCount RECTs.
                // The first rectangle always starts a new entry.
                RECT* pRect = (RECT*)(pRgnData + pHeader->dwSize);
                rects.Add(*pRect);
				// A region is stored band by band, so one exposed strip can arrive as several
				// pieces. Horizontally, a piece merges into the first entry whose Left is within 4
				// pixels, for example (0,0)-(5,10) and (1,10)-(5,20) become (0,0)-(5,20).
				// Vertically, it merges into the first entry whose Bottom is within 4 pixels of
				// the piece's Top. A merged entry becomes the bounding box of both.
				if (graph.manager.IsLayoutHorizontal)
				{
					//unify horizontal rectangles
					for(int i = 1; i < nRectangles; i++)
					{
                        pRect++;
						bool bAdded =  false;
                        RECT toAdd = *pRect;
						for(int j = 0; j < rects.Count; j++)
						{
							RECT r = rects[j];
							if (Math.Abs(toAdd.Left - r.Left) < HOR_TOLERANCE)
							{//x equal
								r.Left = Math.Min(r.Left, toAdd.Left);
								r.Top = Math.Min(r.Top, toAdd.Top);
								r.Right = Math.Max(r.Right, toAdd.Right);
								r.Bottom = Math.Max(r.Bottom, toAdd.Bottom);
								bAdded = true;
								rects[j] = r;
								break;
							}
						}
						if (!bAdded)
						{
							rects.Add(toAdd);
						}
					}
				}
				else
				{
					//unify vertical rectangles
                    for (int i = 1; i < nRectangles; i++)
					{
                        pRect++;
						bool bAdded =  false;
                        RECT toAdd = *pRect;
						for(int j = 0; j < rects.Count; j++)
						{
							RECT t = rects[j];
							if (Math.Abs(toAdd.Top - t.Bottom) < VER_TOLERANCE)
							{//y equal
								t.Left = Math.Min(t.Left, toAdd.Left);
								t.Top = Math.Min(t.Top, toAdd.Top);
								t.Right = Math.Max(t.Right, toAdd.Right);
								t.Bottom = Math.Max(t.Bottom, toAdd.Bottom);
								bAdded = true;
								rects[j] = t;
								break;
							}
						}
						if (!bAdded)
						{
							rects.Add(toAdd);
						}
					}
				}

			}
			// Same widening per layout as in UpdateContent.
			switch(_graph.manager.LayoutType)
			{
				case LayoutType.RightToLeft:
					for(int i = 0; i < rects.Count; i++)
					{
						RECT rect = rects[i];
						rect.Left -= InvalidPixels;
						scrollRects.Add(rect);
					}
					break;
				case LayoutType.LeftToRight:
					for(int i = 0; i < rects.Count; i++)
					{
						RECT rect = rects[i];
						rect.Right += InvalidPixels;
						scrollRects.Add(rect);
					}
					break;
				case LayoutType.TopToBottom:
					for(int i = 0; i < rects.Count; i++)
					{
						RECT rect = rects[i];
						rect.Bottom += InvalidPixels;
						scrollRects.Add(rect);
					}
					break;
				case LayoutType.BottomToTop:
					for(int i = 0; i < rects.Count; i++)
					{
						RECT rect = rects[i];
                        rect.Top -= InvalidPixels;
						scrollRects.Add(rect);
					}
					break;
			}
		}

		/// <summary>
		/// Bounding box of all scrollRects plus rectBars when bars are shown. PaintInternal
		/// compares it with the paint's clip rectangle, and only calls it when scrollRects has
		/// entries; with an empty list and no bars the result is meaningless.
		/// </summary>
		protected Rectangle GetBoundsScrollRects()
		{
			int left = Int32.MaxValue;
			int top = Int32.MaxValue;
			int right = Int32.MinValue;
			int bottom = Int32.MinValue;
			for(int i = 0; i < scrollRects.Count; i++)
			{
				left = Math.Min(left, scrollRects[i].Left);
				top = Math.Min(top, scrollRects[i].Top);
				right = Math.Max(right, scrollRects[i].Right);
				bottom = Math.Max(bottom, scrollRects[i].Bottom);
			}
			if (rectBars.Width != 0 && rectBars.Height != 0)
			{
				left = Math.Min(left, rectBars.Left);
				top = Math.Min(top, rectBars.Top);
				right = Math.Max(right, rectBars.Right);
				bottom = Math.Max(bottom, rectBars.Bottom);
			}
			return new Rectangle(left, top, right - left, bottom - top);
		}

        protected override void OnPaint(PaintEventArgs e)
		{
            PaintInternal(e);
		}

        /// <summary>
        /// Nothing is drawn for an invisible graph or one without y axes. A clip exactly equal to
        /// rectBars skips the curves and redraws only the bars. A clip equal to the scroll bounds
        /// redraws only the scroll rectangles.
        /// </summary>
        protected void PaintInternal(PaintEventArgs e)
        { 
			if (!_graph.Visible || _graph.yAxises.Count == 0)
			{
				return;
			}
			// DrawSignals replaces the clip with SetClip, so the original clip is kept for
			// restoring before the bars and frame are drawn.
			System.Drawing.Region oldClip = e.Graphics.Clip;
			GraphPainter painter = CreatePainter(e);
			bool bIsBars = e.ClipRectangle == rectBars;
			bool scrollUpdate = scrollRects.Count > 0 && GetBoundsScrollRects() == e.ClipRectangle;
			//paint signals
			if (painter != null && !bIsBars)
			{
				ISegmentedAxis segAxis = graph.xAxis as ISegmentedAxis;
				if (segAxis != null && segAxis.HasSegments)
				{
					// For an ordinary paint the clip rectangle is put in scrollRects, so the
					// segment loop below handles both cases the same way.
					if (!scrollUpdate)
					{
						scrollRects.Clear();
						scrollRects.Add(e.ClipRectangle);
					}
					System.Drawing.Region clip = e.Graphics.Clip;
					int lastBeginX = -1;
					//top or left of rectInner
					int iOffset = manager.IsLayoutHorizontal ? rectInner.Left : rectInner.Top;
					// iOffset is the top or left of rectInner, because segment pixel positions are
					// measured from the plot area.
					bool bIsPlrLengthAxis = segAxis is PlrLengthAxis;
					foreach(ScaleSegment seg in segAxis.GetScaleSegments())
					{
						Rectangle rect;
						// Each segment covers a band |pixelEnd - pixelBegin| + 1 pixels wide along
						// the x direction and spans the clip in the other direction.
						if (manager.IsLayoutHorizontal)
						{
							rect = new Rectangle(Math.Min(seg.pixelBegin, seg.pixelEnd) + iOffset, e.ClipRectangle.Top,
							Math.Abs(seg.pixelEnd - seg.pixelBegin) + 1, e.ClipRectangle.Height);
						}
						else
						{
							rect = new Rectangle(e.ClipRectangle.Left, Math.Min(seg.pixelBegin, seg.pixelEnd) + iOffset,
							e.ClipRectangle.Width, Math.Abs(seg.pixelEnd-seg.pixelBegin) + 1);
						}
						double gain, offset;
						segAxis.GetSegmentScalingFactors(seg, out gain, out offset);
						painter.Iterator.HardRange = seg.HardRange;
						// Each segment has its own scaling and hard range. A LengthScaleSegment
						// needs the length iterator that CreatePainter installs for a
						// PlrLengthAxis; this cast throws with any other iterator.
						if (seg is LengthScaleSegment)
						{
							((GraphPainterIteratorLength)painter.Iterator).LReference = ((LengthScaleSegment)seg).lengthBegin;
						}
						foreach (Rectangle scrollRect in scrollRects)
						{
							// Only the overlap of the segment band with each scroll rectangle is
							// painted; empty overlaps are skipped.
							Rectangle invalidRect = Rectangle.Intersect(rect, scrollRect);
							if (invalidRect.Width != 0 && invalidRect.Height != 0)
							{
								if (bIsPlrLengthAxis)
								{
									double begin, end;
									_graph.GetInvalidLengthRange(invalidRect, seg, out begin, out end);
									GraphPainterIteratorLength p = painter.Iterator as GraphPainterIteratorLength;
									if (p != null)
									{
										p.XScaleInvalidBegin = begin;
										p.XScaleInvalidEnd = end;
									}
									TimeRange invalidRange = _graph.GetInvalidXRange(invalidRect, seg);
									DrawSignals(painter, invalidRect, invalidRange, seg.xBegin, gain, offset);
								}
								else
								{
									TimeRange invalidRange = _graph.GetInvalidXRange(invalidRect, seg);
									DrawSignals(painter, invalidRect, invalidRange, seg.xBegin, gain, offset);
								}
							}
						}
						e.Graphics.Clip = clip;
						// Fills the gap between this segment's end and the previous segment's
						// begin with the background brush. Example: a previous begin of 200 and a
						// current end of 190 fill pixels 190 to 199, plus iOffset.
						if (lastBeginX >= 0)
						{//erase between
							Rectangle fillRect;
							if (manager.IsLayoutHorizontal)
							{
								fillRect = new Rectangle(Math.Min(seg.pixelEnd, lastBeginX) + iOffset, e.ClipRectangle.Top,
								Math.Abs(seg.pixelEnd - lastBeginX), e.ClipRectangle.Height);
							}
							else
							{
								fillRect = new Rectangle(e.ClipRectangle.Left, Math.Min(seg.pixelEnd, lastBeginX) + iOffset,
									e.ClipRectangle.Width, Math.Abs(seg.pixelEnd - lastBeginX));
							}
							e.Graphics.FillRectangle(gdi.brushBackground, fillRect);
						}
						lastBeginX = seg.pixelBegin;
					}
				}
				else
				{
					double gain, offset;
					graph.xAxis.GetScalingFactors(out gain, out offset);
					// Without segments, the hard range is left open from 0 to long.MaxValue and
					// the axis's own scaling is used.
					painter.Iterator.HardRange = new TimeRange(0, long.MaxValue);
					if (scrollUpdate)
					{
						for(int i = 0; i < scrollRects.Count; i++)
						{
							TimeRange range = _graph.GetInvalidXRange(scrollRects[i]);
							DrawSignals(painter, scrollRects[i], range, graph.xAxis.XTicks, gain, offset);
						}
					}
					else
					{
						TimeRange range = _graph.GetInvalidXRange(e.ClipRectangle);
						DrawSignals(painter, e.ClipRectangle, range, graph.xAxis.XTicks, gain, offset);
					}
				}
			}
			e.Graphics.Clip = oldClip;
			if (rectBars.Width > 0)
			{
				DrawBars(e.Graphics);
			}
            DrawExtra(e);
			// A 4-pixel pen centred on a rectangle inset by 2 draws the frame along the control's
			// edges.
			if (ShowFrame)
			{
				Pen p = new Pen(Color.Black, 4);
                e.Graphics.DrawRectangle(p, 2, 2, Width - 4, Height - 4);
 				p.Dispose();
			}
			// After a scroll-triggered paint, the scrolling code clears the list itself once
			// Update() returns.
			if (!scrollUpdate)
			{
				scrollRects.Clear();
			}
        }

		/// <summary>
		/// Builds a line painter whose iterator matches the x axis: a length iterator for
		/// PlrLengthAxis, a time iterator otherwise. An override must keep this pairing because
		/// PaintInternal casts the iterator.
		/// </summary>
		protected virtual GraphPainter CreatePainter(PaintEventArgs e)
		{
            GraphPainter rv = new GraphPainterLine(this, e.Graphics, e.ClipRectangle);
			if (graph.xAxis is PlrLengthAxis)
			{
				rv.Iterator = new GraphPainterIteratorLength(_graph, rv);
			}
			else
			{
				rv.Iterator = new GraphPainterIteratorTime(_graph, rv);
			}
			return rv;
		}

		/// <summary>
		/// Clips to the rectangle and paints the curves for invalidRange with the given scaling and
		/// reference x. On screen the clip is grown by one pixel on each side.
		/// </summary>
		protected virtual void DrawSignals(GraphPainter pPainter, Rectangle invalidRect, TimeRange invalidRange, long xRef, double scaleGain, double scaleOffset)
		{
			if (this.Printing)
			{
				// When printing, the clip is cut at the manager's bottom and right edges, measured
				// relative to this control's Top and Left.
				Rectangle printRect = invalidRect;
				if (printRect.Bottom > manager.Bottom - this.Top)
					printRect.Height = manager.Bottom - this.Top - printRect.Top;
				if (printRect.Right > manager.Right - this.Left)
					printRect.Width = manager.Right - this.Left - printRect.Left;
				if (printRect.Height <= 0 || printRect.Width <= 0)
					return; //we need this check, GDI+ hates nonpositive rects
				pPainter.Graphics.SetClip(printRect);
			}
			else
			{
				pPainter.Graphics.SetClip(Rectangle.Inflate(invalidRect, 1, 1));
			}
			pPainter.SetXScaling(scaleGain, scaleOffset, xRef);
			pPainter.Iterator.InvalidRange = invalidRange;
			pPainter.Paint();
		}

		protected virtual void DrawExtra(PaintEventArgs e)
		{
        }

        /// <summary>
        /// Fills the bar area and draws an axis line on the side facing the plot, then the bars.
        /// With the bars at the left or top edge (coordinate 0), the line goes on their far side;
        /// otherwise it goes on their near side and the first bar moves one pixel further. The
        /// start is also BarEdges/2 in, and one pixel less when printing.
        /// </summary>
        protected virtual void DrawBars(Graphics g)
        {
            try
            {
                if (backBrush == null)
                {
                    UpdateGdiResources();
                }
                g.FillRectangle(backBrush, rectBars);
            }
            catch (System.ArgumentException)
            {
                UpdateGdiResources();
                g.FillRectangle(backBrush, rectBars);
            }
            bool bHorizontal = manager.IsLayoutHorizontal;
            Pen p = gdi.penAxis;
            int startPos = 0;
            if (bHorizontal)
            {
                startPos = rectBars.Left + Graph.BarEdges/2;
				if (Printing)
					--startPos;
                if (rectBars.Left == 0)
                {
                    g.DrawLine(p, rectBars.Right-1, rectBars.Top, rectBars.Right - 1, rectBars.Bottom);
                }
                else
                {
                    g.DrawLine(p, rectBars.Left, rectBars.Top, rectBars.Left, rectBars.Bottom);
                    ++startPos;
                }
            }
            else
            {
                startPos = rectBars.Top + Graph.BarEdges/2;
				if (Printing)
					--startPos;
                if (rectBars.Top == 0)
                {
                    g.DrawLine(p, rectBars.Left, rectBars.Bottom-1, rectBars.Right, rectBars.Bottom-1);
                }
                else
                {
                    g.DrawLine(p, rectBars.Left, rectBars.Top, rectBars.Right, rectBars.Top);
                    ++startPos;
                }
            }
			DrawSignalBars(g, bHorizontal, startPos);
        }

        /// <summary>
        /// Every non-digital channel, across all y axes in order, gets a slot BarWidth wide. The
        /// slot is used up even when there is no data or the value is NaN, so bar positions stay
        /// fixed. Each bar runs from the axis zero to the value, both clamped into rectBars.
        /// Example: zero at 150 and value at 90 give a bar starting at 90 with length 61.
        /// </summary>
        protected virtual void DrawSignalBars(Graphics g, bool bHorizontal, int offset)
        {
			IChannelData data; float value;
			long lastXPosition = graph.xAxis.LastPosition;
            foreach (YAxis yAxis in graph.yAxises)
            {
                int nPixelZero = (int)yAxis.ScaleToPixel(0d);
				if (bHorizontal)
				{
					nPixelZero = Math.Max(rectBars.Top, Math.Min(rectBars.Bottom, nPixelZero));
				}
				else
				{
					nPixelZero = Math.Max(rectBars.Left, Math.Min(rectBars.Right, nPixelZero));
				}
                foreach (ChannelRef chRef in yAxis.channelRefs)
                {
                    if (!chRef.Digital)
                    {
                        data = chRef.GetData();
                        if (data != null)
                        {
                            // Reads the value at the axis's last position and falls back to one
                            // timebase earlier if that gives NaN.
                            value = data.GetValue(lastXPosition);
                            if (float.IsNaN(value))
                            {
                                value = data.GetValue(lastXPosition - data.Timebase);//.. now try the previous one
                            }
                            if (!float.IsNaN(value))
                            {
								int nPixelSignal = (int)yAxis.ScaleToPixel(value);
								if (bHorizontal)
								{
									nPixelSignal = Math.Max(rectBars.Top, Math.Min(rectBars.Bottom, nPixelSignal));
									Rectangle rect = new Rectangle(offset, Math.Min(nPixelSignal, nPixelZero), Graph.BarWidth, Math.Abs(nPixelSignal - nPixelZero) + 1);
									g.FillRectangle(gdi.brushChannel[chRef.ColorIndex], rect);
								}
								else
								{
									nPixelSignal = Math.Max(rectBars.Left, Math.Min(rectBars.Right, nPixelSignal));
									Rectangle rect = new Rectangle(Math.Min(nPixelSignal, nPixelZero), offset, Math.Abs(nPixelSignal - nPixelZero) + 1, Graph.BarWidth);
									g.FillRectangle(gdi.brushChannel[chRef.ColorIndex], rect);
								}
                            }
                        }
                        offset += Graph.BarWidth;
                    }
                }
            }            
        }

		/***** printing ******/
		public void Print(System.Drawing.Graphics printGfx)
		{
			// The graphics are shifted to this control's position, so the client-coordinate
			// painting lands at the right spot; the whole control is used as the clip and the
			// state is restored afterwards.
			System.Drawing.Drawing2D.GraphicsState state = printGfx.Save();
			printGfx.TranslateTransform(Left, Top);
			PaintInternal(new PaintEventArgs(printGfx, new Rectangle(0, 0, Width, Height)));
			printGfx.Restore(state);
		}

        /// <summary>
        /// Invalidating exactly rectBars lets the next paint, if nothing else is pending, match
        /// bIsBars and skip the curves.
        /// </summary>
        public virtual void UpdateSignalBars()
        {
            if (rectBars.Width > 0 && rectBars.Height > 0)
            {
                Invalidate(rectBars);
            }
        }

		/// <summary>
		/// The legend rectangle is in the parent's coordinates, so the client point is shifted by
		/// Left and Top before testing.
		/// </summary>
		private bool IsInLegend(int x, int y)
		{
			if (manager.LegendStyle == LegendStyle.Invisible)
			{
				return false;
			}
			return graph.legend.RectLegend.Contains(x + Left, y + Top);
		}
    
        /// <summary>
        /// A drop on the legend goes to the legend. Any other supported drag object is dropped on
        /// this graph at the screen point, with manager layout suspended during the drop and redone
        /// afterwards.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs drgevent)
		{
			base.OnDragDrop (drgevent);
			Point p = PointToClient(new Point(drgevent.X, drgevent.Y));
			if (IsInLegend(p.X, p.Y))
			{
				graph.legend.DragDrop(drgevent);
				return;
			}
			GraphManDragObject data = GraphManDragObject.ExtractDragObjectFromClipboard(drgevent.Data, manager.ViewHost);
			if (data != null)
			{
				GraphManager man = manager;
				man.SuspendLayout();
				data.DragObject.OnDrop(graph, 0 , new Point(drgevent.X, drgevent.Y));
				man.ResumeLayout(false);
				man.DoLayout();
			}
		}

		/// <summary>
		/// Over the legend, the legend handles the drag. Elsewhere the legend is told the drag left
		/// it, supported data gets the allowed effect, and a dragged Graph is also reported to the
		/// manager.
		/// </summary>
		protected override void OnDragOver(DragEventArgs drgevent)
		{
			Point p = PointToClient(new Point(drgevent.X, drgevent.Y));
			if (IsInLegend(p.X, p.Y))
			{
				graph.legend.DragOver(drgevent);
			}
			else
			{
				graph.legend.DragLeave();
				if (GraphManDragObject.IsDragObjectSupported(drgevent.Data, manager.ViewHost))
				{
					drgevent.Effect = drgevent.AllowedEffect;
					if (drgevent.Data.GetDataPresent("qualelia.View.GraphMan.GraphManDragObject"))
					{
						GraphManDragObject data = (GraphManDragObject)(drgevent.Data.GetData("qualelia.View.GraphMan.GraphManDragObject"));
						if (data.DragObject is Graph)
						{
							graph.manager.OnGraphDragOver(drgevent);
						}
					}
				}
			}
			base.OnDragOver (drgevent);
		}

		protected override void OnDragLeave(EventArgs e)
		{
			base.OnDragLeave(e);
			graph.legend.DragLeave();
		}

		/// <summary>
		/// Feedback goes to the legend only while a legend drag is in progress.
		/// </summary>
		protected override void OnGiveFeedback(GiveFeedbackEventArgs gfbevent)
		{
			if (GraphLegend.DragSource != null)
			{
				graph.legend.GiveFeedback(gfbevent);
			}
			base.OnGiveFeedback (gfbevent);
		}

		/// <summary>
		/// With interaction allowed, a press over the legend is forwarded in parent coordinates
		/// unless the manager is locked. A left press with no other button held captures the mouse.
		/// It drags an interactive marker under the point, or else inside rectInner selects the
		/// graph, pauses real time and starts a zoom. A middle press zooms out one level.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			Point p = new Point(e.X, e.Y);
            if (manager.AllowInteraction)
            {
                if (IsInLegend(e.X, e.Y))
                {
                    if (!manager.Locked)
                    {
                        graph.legend.MouseDown(new MouseEventArgs(e.Button, e.Clicks, e.X + Left, e.Y + Top, e.Delta));
                    }
                }
                else
                {
                    if (e.Button == MouseButtons.Left && Control.MouseButtons == MouseButtons.Left)
                    {
                        Marker marker = manager.GetMarker(p, this);
                        if (marker != null)
                        {
                            if (marker.Interactive)
                            {
                                Capture = true;
                                dragMarker = marker;
                                if (dragMarker.CustomCursor != null)
                                {
                                    Cursor.Current = dragMarker.CustomCursor;
                                }
                            }
                        }
                        else
                        {
                            if (rectInner.Contains(p))
                            {
                                {
                                    Capture = true;
                                    bStartZoom = true;
                                    bZooming = false;
                                    zoomRect = Rectangle.Empty;
                                    refPoint = p;
                                    manager.SelectGraph(this.graph);
                                    manager.SuspendRealTime();
                                }
                            }
                        }
                    }
                    else
                    {
                        if (e.Button == MouseButtons.Middle)
                        {
                            manager.ZoomOutOneLevel();
                        }
                    }
                }
            }
			base.OnMouseDown (e);
		}

		/// <summary>
		/// Releasing a capture erases the rubber band by drawing the same reversible frame again
		/// and zooms into it, and resumes real time on the left button. Drag and zoom state is
		/// reset on every release.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (Capture)
			{
				Capture = false;
				if (bZooming)
				{
					ControlPaint.DrawReversibleFrame(RectangleToScreen(zoomRect), Color.Black, FrameStyle.Thick);
					graph.ZoomIn(zoomRect);
				}
				if (e.Button == MouseButtons.Left)
				{
					manager.ResumeRealTime();
				}
			}
            bZooming = false;
			bStartZoom = false;
			dragMarker = null;

			if (IsInLegend(e.X, e.Y))
			{
				graph.legend.MouseUp(new MouseEventArgs(e.Button, e.Clicks, e.X + Left, e.Y + Top, e.Delta));
			}
            else
            {
                // A right click with exactly Ctrl held zooms out; any other modifier state,
                // Ctrl+Shift included, opens the popup at the screen point.
                if (manager.AllowInteraction && e.Button == MouseButtons.Right)
                {
                    //right click
                    if (Control.ModifierKeys == Keys.Control)
                    {
                        //zoom out
                        graph.ZoomOut(true);
                    }
                    else
                    {
                        //popup menu
                        manager.OnShowPopup(graph, PointToScreen(new Point(e.X, e.Y)));
                    }
                }
            }
			base.OnMouseUp (e);
		}

		/// <summary>
		/// The legend tooltip text is cleared on every move and may be set again by the legend
		/// handlers before ShowTooltip runs.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			graph.legend.TooltipText = null;

			if (bStartZoom)
			{
                Rectangle rect;
				// With Shift held, the zoom covers the full plot height in horizontal layouts, or
				// the full width in vertical ones, so only one dimension is zoomed.
				if((Control.ModifierKeys & Keys.Shift) == Keys.Shift)//zoom one dimensionally
				{
					if ( manager.IsLayoutHorizontal )
					{
						rect = Rectangle.FromLTRB(Math.Min(refPoint.X, e.X), 0, Math.Max(refPoint.X, e.X), rectInner.Height);
					}
					else
					{
						rect = Rectangle.FromLTRB(0, Math.Min(refPoint.Y, e.Y), rectInner.Width, Math.Max(refPoint.Y, e.Y));
					}
				}
				else
				{
					rect = Rectangle.FromLTRB(Math.Min(refPoint.X, e.X), Math.Min(refPoint.Y, e.Y), Math.Max(refPoint.X, e.X), Math.Max(refPoint.Y,e.Y));
				}
				// Once a drag passes 30 pixels, zooming stays on even if the rectangle shrinks
				// again. Example: anchor (100,50) and mouse (140,60) give a 40x10 rectangle, which
				// starts zooming.
				bZooming |= ( rect.Width > 30 || rect.Height > 30);
				rect.Intersect(base.ClientRectangle);
				if (bZooming)
				{
					// An unchanged rectangle returns at once, which also skips the tooltip update
					// and the base handler for this move.
					if (zoomRect == rect)
						return;
					if (!zoomRect.IsEmpty)
						ControlPaint.DrawReversibleFrame(RectangleToScreen(zoomRect), Color.Black, FrameStyle.Thick);
					if (!rect.IsEmpty)
						ControlPaint.DrawReversibleFrame(RectangleToScreen(rect), Color.Black, FrameStyle.Thick);
					zoomRect = rect;
				}
			}
			else if (dragMarker != null)
			{
                if (manager.IsLayoutHorizontal)
                {
                    // MoveTo takes a position in the parent's coordinates, so the client x or y is
                    // shifted by Left or Top.
                    dragMarker.MoveTo(e.X + Left);
                }
                else
                {
                    dragMarker.MoveTo(e.Y + Top);
                }
			}
			else
			{
				if (IsInLegend(e.X, e.Y))
				{
					graph.legend.MouseMove(new MouseEventArgs(e.Button, e.Clicks, e.X + Left, e.Y + Top, e.Delta));
				}
				else
				{
					Marker marker = manager.GetMarker(new Point(e.X, e.Y), this);
					if (marker != null && marker.CustomCursor != null)
					{
						Cursor.Current = marker.CustomCursor;
					}
					else
					{
						Cursor.Current = Cursors.Arrow;
					}
				}
			}

			ShowTooltip(graph.legend.TooltipText, new Point(e.X, e.Y));
			base.OnMouseMove (e);
		}

		/// <summary>
		/// Pressing or releasing Shift replays a mouse move at the current cursor position, so the
		/// zoom rectangle switches between one and two dimensions without moving the mouse.
		/// </summary>
		protected override bool ProcessKeyEventArgs(ref Message m)
		{
			const int WM_KEYDOWN = 0x0100;
			const int WM_KEYUP = 0x0101;
			bool rv = base.ProcessKeyEventArgs (ref m);
			if (m.Msg == WM_KEYDOWN)
			{
				int keyCode = m.WParam.ToInt32();
				const int VK_SHIFT = 0x0010;
				const int VK_RSHIFT = 0x00A1;
				if (keyCode == VK_SHIFT || keyCode == VK_RSHIFT)
				{
					// Bit 30 of lParam is the key's previous state; only the first press counts,
					// not auto-repeat.
					if ((m.LParam.ToInt32() & 0x40000000) == 0)
					{
						Point p = PointToClient(Cursor.Position);
						OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, p.X, p.Y, 0));
					}
				}
			}
			else if (m.Msg == WM_KEYUP)
			{
				int keyCode = m.WParam.ToInt32();
				const int VK_SHIFT = 0x0010;
				const int VK_RSHIFT = 0x00A1;
				if (keyCode == VK_SHIFT || keyCode == VK_RSHIFT)
				{
					Point p = PointToClient(Cursor.Position);
					OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, p.X, p.Y, 0));
				}
			}
			return rv;
		}

		/// <summary>
		/// When the point has changed but the text equals the current tooltip, nothing happens, to
		/// avoid flicker. A repeated point, or new text, stores the point and hides the tooltip for
		/// null or empty text, or sets it otherwise.
		/// </summary>
		public void ShowTooltip(string text , Point p)
		{
			if (toolTipPoint != p)
			{
				if (manager.ToolTip.GetToolTip(this) == text)//don't flicker
				{
					return;
				}
			}
			toolTipPoint = p;
			if (String.IsNullOrEmpty(text))
			{
				manager.ToolTip.Hide(this);
			}
			else
			{
				manager.ToolTip.SetToolTip(this, text);
			}
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			// The manager sends wheel input to whichever content control the mouse entered last;
			// leaving clears this only if no other control has taken over.
			graph.manager.MouseWheelHandler = this;
            base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			if (graph.manager.MouseWheelHandler == this)
			{
				graph.manager.MouseWheelHandler = null;
			}
			base.OnMouseLeave (e);
		}

		/// <summary>
		/// The wheel pans the x axis, with the direction given by the sign of Delta, only outside
		/// real-time mode and when interaction is allowed.
		/// </summary>
		public void HandleMouseWheel(MouseEventArgs e)
		{
			if (!manager.Realtime)
			{
				if (manager.AllowInteraction)
				{
					graph.xAxis.Pan(e.Delta > 0, false);
				}
			}
		}
	}
}
