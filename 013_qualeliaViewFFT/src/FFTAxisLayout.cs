/*
 * Builds and paints the tick strip of one chart axis. A subclass's DoLayout first fills tickList,
 * lets the parent's scale Format it, and then calls InternalLayout. InternalLayout measures the
 * tick texts, blanks out labels so they are spaced apart (CheckTicks), and returns the strip depth
 * that the control must reserve. Paint then draws the axis line, tick marks and texts into the
 * client rectangle. It uses the tickSize and textWidth values that InternalLayout stored, so
 * layout must run before painting. The three subclasses differ only in where their tick list comes
 * from.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace qualelia.View.FFT
{
    /// <summary>
    /// abstract zowel voor AxisValueLayout en AxisIndexLayout
    /// </summary>
    internal abstract class AxisLayout
    {
        #region members
        #region settings
        /// <summary>
        /// Unit text. When it is non-empty and showUnits is on, CheckTicks shows it as an extra
        /// "[label]" tick. A non-empty label also turns off the upright single-axis mode (see
        /// IsSingleNamelessVertical).
        /// </summary>
        private String label;
        private bool flipped;
        private Position pos;
        private int colorIndex;
        private Alignment align;
        private Notation notation;
        #endregion
        /// <summary>
        /// Set in InternalLayout to half the measured width of "]", so it scales with the axis
        /// font; Paint reads it for the mark length and the text offset.
        /// </summary>
        private int tickSize;               // grootte van de streepjes
        /// <summary>
        /// Only the upright single-axis paint branch passes this to CalcTextPos; the rotated and
        /// horizontal branches measure each string instead.
        /// </summary>
        private int textWidth;              // breedte of hoogte van de tekst (voor CalcTextPos)
        /// <summary>
        /// Replaced by every DoLayout; CheckTicks and InternalLayout change the text and drawTick
        /// of its entries in place.
        /// </summary>
        protected DoubleTickList tickList;  // tick lijst met de waarden die doorschoven kunnen zijn bij de intervals 
        #endregion

        /// <summary>
        /// Each subclass returns its own typed parent field here, so the shared code can reach the
        /// manager, control and scale.
        /// </summary>
        public abstract Axis Parent         // Getter die de parent opvraagt voor de algemene methodes
        {
            get;
        }

        /// <summary>
        /// Implementations return true when the strip depth that InternalLayout computed differs
        /// from the control's previous width.
        /// </summary>
        public abstract bool DoLayout(Graphics gfx);    // layouten gebeurd in de childern

        /// <summary>
        /// The label starts empty, so a new axis has no unit tick until Label is set.
        /// </summary>
        public AxisLayout(Alignment align, Position pos, bool flipped, Notation notation, int colorIndex)
        {
            label = "";
            this.pos = pos;
            this.align = align;
            this.flipped = flipped;
            this.notation = notation;
            this.colorIndex = colorIndex;
            tickList = new DoubleTickList();
        }

        // haalt overlappend texten uit de tciks om leesbare ticks over te houden
        protected void CheckTicks(Graphics gfx)
        {
            // With zero or one tick there is nothing to collide, so the unit label is not added
            // either.
            if (tickList.ticks.Count > 1)
            {
                {
                    Font fnt = Parent.Manager.Res.fontAxis;
                    List<PointF> textRanges = new List<PointF>();	// houdt een lijst bij van onder welke area's al texten zijn
                    int min = 0;
                    int max = Parent.Control.PixelRange;
                    // The unit label becomes an undrawn tick at the head of the list, at the far
                    // end for horizontal axes and at 0 for vertical ones. Because it is first, it
                    // claims its text range before any real tick.
                    if (!String.IsNullOrEmpty(label) && Parent.Manager.AbManager.Settings.showUnits)
                    {
                        int pos = (Parent.Layout.align == Alignment.Horizontal) ? max : min;
                        DoubleTick labelTick = new DoubleTick(pos, double.NaN);
                        labelTick.text = "[" + label + "]";
                        labelTick.drawTick = false;
                        this.tickList.ticks.Insert(0, labelTick);
                    }
                    foreach (DoubleTick tick in tickList.ticks)
                    {
                        if (!String.IsNullOrEmpty(tick.text))
                        {
                            float textLength;
                            // Rotated or horizontal text spans its width along the axis; upright
                            // text on a single nameless vertical axis spans only its height.
                            if (Parent.Layout.align == Alignment.Horizontal ||!IsSingleNamelessVertical())
                            {
                                SizeF textSizef = gfx.MeasureString(tick.text, fnt);
                                textLength = textSizef.Width;
                            }
                            else
                                textLength = gfx.MeasureString(tick.text, fnt).Height;
                            // The range is centred on the tick, then pushed inside [0,
                            // PixelRange]. Example: PixelRange 400, text 40 wide at pos 390 gives
                            // X = min(360, max(0, 370)) = 360, so the range is [360, 400].
                            PointF textRange = new PointF(Math.Min(max - textLength, Math.Max(min, tick.pos - textLength / 2)), 0);
                            textRange.Y = textRange.X + textLength;
                            // Ranges overlap only when they share interior points, so ranges that
                            // just touch end to end both keep their text. Ticks are checked in
                            // list order, so the earlier tick always wins.
                            int overlapIndex = textRanges.FindIndex(r => r.X < textRange.Y && r.Y > textRange.X);
                            if (overlapIndex >= 0)	// overlappende tick range
                            {
                                tick.text = "";	// tick zonder tekst
                                // Index 0 is the first range recorded, which is the unit label's
                                // when it was inserted. A tick that clashes with it also loses its
                                // mark, not just its text.
                                if (overlapIndex == 0 && !String.IsNullOrEmpty(label))
                                    tick.drawTick = false;	// bij label tot laatste ticken behouden
                            }
                            else
                                textRanges.Add(textRange);
                        }
                    }
                }
            }
        }

        // generische Axislayout samen met de childeren (casting!)
        protected int InternalLayout(Graphics gfx)
        {
            Font fnt = Parent.Manager.Res.fontAxis;
            // "]" serves as a sample glyph: its width sets the tick length and its height is taken
            // as the height of one text line.
            Size abSize = gfx.MeasureString("]", fnt).ToSize();        // zo groot mogen de strings dan wel zijn, streepjes 2 klein en extra lijn
            tickSize = abSize.Width / 2;
            // layout moet AL gecentreerd en; bereid zijn
            List<DoubleTick> tickList = this.tickList.ticks;
            // preparing & determining needed size
            if (IsSingleNamelessVertical())
            {	// verticaal en nameless => streepjes en ticks pas verderop
                // The upright strip must hold the widest tick text, but never less than two glyph
                // widths.
                float maxWidth = abSize.Width * 2;	// genoeg ruimte voor [*]x
                foreach (DoubleTick tick in tickList)
                    maxWidth = Math.Max(maxWidth, gfx.MeasureString(tick.text, fnt).Width);
                // kijken of we daar wel met alle strings
                if (Parent.CurrentScale is ScaleLin)
                {
                    if (tickList.Count > 1)
                    {
                        // Roughly how many linear tick intervals fit in the pixel range, truncated
                        // to an int.
                        int numberOfTicks = (int)Math.Abs(Parent.Control.PixelRange / this.tickList.linTickFct);	// minstens aantal tickjes nodig op de as
                        // This computes ceil(glyph height / interval count × 0.8). When the result
                        // is above 1, only every n-th text is kept.
                        int numberOfTextStrings = (int)Math.Ceiling((abSize.Height) / (double)numberOfTicks * 0.8);	// hoeveel tick je moet overslaan voor genoeg ruimte
                        if (numberOfTextStrings > 1)
                        {	// meer vrije ruimte nodig tussen ticks om verticale tekst leesbaar te houden
                            // The counter starts at linStartIndex and counts down, so the texts
                            // that are kept line up with the scale's own tick numbering. Example:
                            // start 3 and n = 2 give the counters 3,2,1,0,-1 and keep the 2nd and
                            // 4th texts (counters 2 and 0). A negative remainder is non-zero too,
                            // so it is blanked as well.
                            int index = this.tickList.linStartIndex;
                            foreach (DoubleTick tick in tickList)
                            {
                                if ((index--) % numberOfTextStrings != 0)
                                    tick.text = "";
                            }
                        }
                    }
                }
                // ook checken op overlappende tekst
                CheckTicks(gfx);
                // Upright texts are one line tall along the axis, so Paint centres them on that
                // height.
                textWidth = abSize.Height;
                // Upright texts sit beside the marks, so the depth is the widest text plus the
                // tick length.
                return (int)Math.Ceiling((float)(maxWidth + tickSize));
            }
            else
            {   // vertical roteren garandeert de plaats tot de strings
                // Starts at one glyph width so that even an empty axis reserves some length for
                // its texts.
                float maxWidth = abSize.Width;	// dieptste waarde nog rotete te lezen
                foreach (DoubleTick tick in tickList)
                    maxWidth = Math.Max(maxWidth, gfx.MeasureString(tick.text, fnt).Width);
                // kijken of we daar wel met alle strings
                if (Parent.CurrentScale is ScaleLin)
                {
                    if (tickList.Count > 1)
                    {
                        // This is the same interval count as in the upright branch, but here the
                        // 0.8 factor is applied before truncation.
                        int numberOfTicks = (int)Math.Abs(Parent.Control.PixelRange / this.tickList.linTickFct * 0.8);	// minstens aantal tickjes nodig op de as
                        // Example: widest text 60 px and 20 intervals give ceil(3.0) = 3, so every
                        // third text is kept.
                        int numberOfTextStrings = (int)Math.Ceiling(maxWidth / numberOfTicks);	// hoeveel tick je moet overslaan voor genoeg ruimte
                        if (numberOfTextStrings > 1)
                        {	// meer vrije ruimte nodig tussen ticks om verticale tekst leesbaar te houden
                            int index = this.tickList.linStartIndex;
                            foreach (DoubleTick tick in tickList)
                            {
                                if ((index--) % numberOfTextStrings != 0)
                                    tick.text = "";
                            }
                        }
                    }
                }
                // ook checken op overlappende tekst
                CheckTicks(gfx);
                // Stored for CalcTextPos, although the rotated and horizontal paint branches
                // measure each text again.
                textWidth = (int)Math.Ceiling((float)maxWidth);
                // Horizontal and rotated texts take one line of depth, plus the tick mark and a 1
                // px gap.
                return abSize.Height + tickSize+ 1;	// ruimte voor de streepjes naast de strings
            }
        }

        #region properties

        public int ColorIndex
        {
            get
            {
                return colorIndex;
            }
            set
            {
                colorIndex = value;
            }
        }

        public Alignment Align
        {
            get
            {
                return align;
            }
            set
            {
                align = value;
            }
        }

        public Position Position
        {
            get
            {
                return pos;
            }
            set
            {
                pos = value;
            }
        }

        public Notation Notation
        {
            get
            {
                return notation;
            }
            set
            {
                notation = value;
            }
        }

        public bool Flipped
        {
            get
            {
                return flipped;
            }
            set
            {
                flipped = value;
            }
        }

        public String Label
        {
            get
            {
                return this.label;
            }
            set
            {
                this.label = value;
            }
        }

        public DoubleTickList TickList
        {
            get
            {
                return tickList;
            }
        }

        #endregion

        /// <summary>
        /// This is the one mode where vertical tick texts are drawn upright instead of rotated. It
        /// changes the text measurement, the thinning and the paint layout.
        /// </summary>
        public bool IsSingleNamelessVertical()
        {
            return align == Alignment.Vertical && Parent.IsAlone() && (String.IsNullOrEmpty(label));
        }

        /// <summary>
        /// Centres a text of the given width on pos but keeps it inside [0, PixelRange]. Example
        /// with range 400 and width 30: pos 5 gives 0, pos 390 gives 370, pos 200 gives 185. The
        /// left test comes first, so a text wider than the range starts at 0.
        /// </summary>
        private int CalcTextPos(int pos, int width)
        {
            int range = Parent.Control.PixelRange;
            if (pos - (width / 2) < 0) return 0;
            else if ((range - pos) < (width / 2)) return (range - width);
            else return (pos - (width / 2));
        }

        public virtual void Paint(Graphics gfx, Rectangle clientRect)
        {
            // Fast, non-antialiased drawing settings, so the 1 px axis lines stay crisp.
            gfx.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;
            gfx.InterpolationMode = InterpolationMode.Low;
            gfx.SmoothingMode = SmoothingMode.None;

            ResourceManager res = Parent.Manager.ResManager;
            ResourceSettings settings = Parent.Manager.Res;
            // A negative colorIndex uses the default fore colour; otherwise the index selects from
            // colorPool. Only the texts take this colour, while the axis line and marks use
            // axisPen.
            Brush foreBrush = res.ManagedBrush(colorIndex < 0 ? settings.foreColor : settings.colorPool[colorIndex], false);
            Pen forePen = res.ManagedPen(colorIndex < 0 ? settings.foreColor : settings.colorPool[colorIndex]);
            Pen axisPen = res.ManagedPen(settings.foreColor);
            Font font = settings.fontAxis;

            // The whole rectangle is cleared first, so the texts that CheckTicks blanked leave no
            // old pixels behind.
            gfx.FillRectangle(res.ManagedBrush(settings.backColor, false), clientRect);
            int left = clientRect.Left;
            // Right and Bottom lie one pixel outside the rectangle, so 1 is subtracted to keep the
            // edge lines visible.
            int right = clientRect.Right - 1;
            int top = clientRect.Top;
            int bottom = clientRect.Bottom - 1;
            if (align == Alignment.Horizontal)
            {
                if (pos == Position.BottomRight)
                {	// streep boven de ticks
                    gfx.DrawLine(axisPen, left, top, right, top);
                    foreach (DoubleTick tick in this.tickList.ticks)
                    {
                        if (tick.drawTick)
                            gfx.DrawLine(axisPen, left + tick.pos, top, left + tick.pos, top + tickSize);
                        // Tick positions are offsets from the strip's own origin, so left is added
                        // to both marks and texts.
                        gfx.DrawString(tick.text, font, foreBrush, left + CalcTextPos(tick.pos, (int)(gfx.MeasureString(tick.text, font).Width)), top + tickSize - 1);
                    }
                }
                else
                {	// streep onder de ticks
                    gfx.DrawLine(axisPen, left, bottom, right, bottom);
                    foreach (DoubleTick tick in this.tickList.ticks)
                    {
                        if (tick.drawTick)
                            gfx.DrawLine(axisPen, left + tick.pos, bottom - tickSize, left + tick.pos, bottom);
                        // The axis line is along the bottom edge, so the text starts at the top
                        // and the marks point up toward it.
                        gfx.DrawString(tick.text, font, foreBrush, left + CalcTextPos(tick.pos, (int)(gfx.MeasureString(tick.text, font).Width)), top);
                    }
                }
            }
            else	// vertical
            {
                if (pos == Position.BottomRight)
                {	// ticks links en streep
                    gfx.DrawLine(axisPen, right, top, right, bottom);
                    if (IsSingleNamelessVertical())
                    {	// ticks rechtopgelijnd links van de streep
                        foreach (DoubleTick tick in this.tickList.ticks)
                        {
                            if (tick.drawTick)
                                gfx.DrawLine(axisPen, right, top + tick.pos, right - tickSize, top + tick.pos);
                            // Upright texts start at the left edge. The strip width comes from
                            // InternalLayout, which reserves the widest text plus tickSize, so the
                            // texts fit left of the marks.
                            gfx.DrawString(tick.text, font, foreBrush, left, top + CalcTextPos(tick.pos, textWidth));
                        }
                    }
                    else
                    {	// ticks roteren
                        Matrix oldMatrix = gfx.Transform;
                        Matrix rotation = new Matrix();
                        // A 90° rotation sends text-space (w, 0) to (0, w) and (0, h) to (-h, 0).
                        // The text then runs downward and its height extends to the left of the
                        // translated origin.
                        rotation.Rotate(90, MatrixOrder.Append);
                        foreach (DoubleTick tick in this.tickList.ticks)
                        {
                            if (tick.drawTick)
                                gfx.DrawLine(axisPen, right, top + tick.pos, right - tickSize, top + tick.pos);
                            if (tick.text.Length > 0)
                            {
                                Matrix tickMatrix = rotation.Clone();
                                // The x shift of font.Height + 2 makes up for the leftward extent
                                // after rotation, so the text covers about left+2 to
                                // left+font.Height+2. The y shift is the clamped start along the
                                // axis.
                                tickMatrix.Translate(left + font.Height + 2, top + CalcTextPos(tick.pos, (int)(gfx.MeasureString(tick.text, font).Width)), MatrixOrder.Append);
                                gfx.Transform = tickMatrix;
                                gfx.DrawString(tick.text, font, foreBrush, 0f, 0f);
                                // The transform is restored after every tick, so the next mark and
                                // the later drawing use untransformed coordinates.
                                gfx.Transform = oldMatrix;
                                tickMatrix.Dispose();
                            }
                        }
                        rotation.Dispose();
                        oldMatrix.Dispose();
                    }
                }
                else
                {	// ticks rechts en streep
                    gfx.DrawLine(axisPen, left, top, left, bottom);
                    if (IsSingleNamelessVertical())
                    {	// ticks rechtopgelijnd rechts van de streep
                        foreach (DoubleTick tick in this.tickList.ticks)
                        {
                            if (tick.drawTick)
                                gfx.DrawLine(axisPen, left, top + tick.pos, left + tickSize, top + tick.pos);
                            // The text starts after the tick mark plus a 1 px gap, to the right of
                            // the axis line.
                            gfx.DrawString(tick.text, font, foreBrush, left + tickSize + 1, top + CalcTextPos(tick.pos, textWidth));
                        }
                    }
                    else
                    {	// ticks roteren
                        Matrix oldMatrix = gfx.Transform;
                        Matrix rotation = new Matrix();
                        rotation.Rotate(90, MatrixOrder.Append);
                        foreach (DoubleTick tick in this.tickList.ticks)
                        {
                            if (tick.drawTick)
                                gfx.DrawLine(axisPen, left, top + tick.pos, left + tickSize, top + tick.pos);
                            if (tick.text.Length > 0)
                            {
                                Matrix tickMatrix = rotation.Clone();
                                // This works like the left-hand case, but the texts are also
                                // pushed right by tickSize to clear the marks next to the left
                                // axis line.
                                tickMatrix.Translate(left + font.Height + tickSize + 2, top + CalcTextPos(tick.pos, (int)(gfx.MeasureString(tick.text, font).Width)), MatrixOrder.Append);
                                gfx.Transform = tickMatrix;
                                gfx.DrawString(tick.text, font, foreBrush, 0f, 0f);
                                gfx.Transform = oldMatrix;
                                tickMatrix.Dispose();
                            }
                        }
                        rotation.Dispose();
                        oldMatrix.Dispose();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Composition naar AxisValueLayout
    /// </summary>
    internal class AxisValueLayout : AxisLayout
    {
        /// <summary>
        /// Kept with its concrete type, so DoLayout can call the value-axis scale with it.
        /// </summary>
        private AxisValue parent;

        public AxisValueLayout(AxisValue parent, Alignment align, Position pos, bool flipped, Notation notation, int colorIndex)
            : base(align, pos, flipped, notation, colorIndex)
        {
            this.parent = parent;
        }

        public override Axis Parent
        {
            get { return parent; }
        }

        /// <summary>
        /// Tick positions come from the parent's current scale and are then passed to Format before
        /// measurement. The order matters because InternalLayout measures tick.text.
        /// </summary>
        public override bool DoLayout(Graphics gfx)
        {
            tickList = parent.CurrentScale.CalcTicks(parent);
            parent.CurrentScale.Format(parent);
            // LocalWidth is read before SetLocaLWidth runs, so the old width is compared with the
            // value the setter returns.
            return (parent.Control.LocalWidth != (parent.Control.SetLocaLWidth(this.InternalLayout(gfx))));
        }
    }

    /// <summary>
    /// Composition naar AxisIndexLayout
    /// </summary>
    internal class AxisBaseLayout : AxisLayout
    {
        private AxisBase parent;

        public AxisBaseLayout(AxisBase parent, Alignment align, Position pos, bool flipped, Notation notation, int colorIndex)
            : base(align, pos, flipped, notation, colorIndex)
        {
            this.parent = parent;
        }

        public override Axis Parent
        {
            get { return parent; }
        }

        public override bool DoLayout(Graphics gfx)
        {
            // This uses the manager's TickList object itself, so the label tick inserted by
            // CheckTicks and the blanked texts end up in that shared list.
            tickList = parent.Manager.AbManager.TickList;
            parent.CurrentScale.Format(parent);
            return (parent.Control.LocalWidth != (parent.Control.SetLocaLWidth(this.InternalLayout(gfx))));
        }
    }
    internal class AxisFactorLayout : AxisLayout
    {
        private AxisFactor parent;

        public AxisFactorLayout(AxisFactor parent, Alignment align, Position pos, bool flipped, Notation notation, int colorIndex)
            : base(align, pos, flipped, notation, colorIndex)
        {
            this.parent = parent;
        }

        public override Axis Parent
        {
            get { return parent; }
        }

        public override bool DoLayout(Graphics gfx)
        {
            DoubleTickList l;
            double f = parent.Factor;
            // A zero factor gives an empty tick list, so no values are divided by zero. With no
            // ticks, CheckTicks does nothing and the strip keeps its minimum size.
            if (f == 0)
                l = new DoubleTickList();
            else
            {
                l = parent.Manager.AbManager.TickList;
                // Values are divided in place in the manager's list. Example: factor 2 turns tick
                // value 100 into 50 before Format runs.
                foreach (DoubleTick t in l.ticks)
                    t.value /= f;
            }
            tickList = l;
            parent.CurrentScale.Format(parent);
            return (parent.Control.LocalWidth != (parent.Control.SetLocaLWidth(this.InternalLayout(gfx))));
        }
    }
}
