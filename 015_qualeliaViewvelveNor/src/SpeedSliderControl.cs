/*
 * Draws and drives a compact speed slider: a centre box showing a value such as "1.3x" between
 * -2.5 and 2.5 in steps of 0.1, flanked by decrement and increment buttons that travel with it,
 * plus previous/next buttons at the ends that appear only while the value is 0. Value maps a
 * number to a pixel position and CenterPix maps that position back to a snapped number, so every
 * change passes through the same clamp and rounding. Mouse handlers keep press, hover and drag
 * flags that UpdateImages and UpdatePaintData turn into images and brush colours. ValueChanged is
 * raised at once after button clicks and double clicks but throttled by a 200 ms timer while
 * dragging, and held previous/next buttons auto-repeat through skipTimer. SpeedSliderStrip wraps
 * the control so it can sit in a ToolStrip.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Resources;


namespace qualelia.View.velveNor
{
    [ToolboxItem(false)]
    internal class SpeedSliderControl: Control
    {
        #region Data Members + Init

        /// <summary>
        /// Shared by every instance; height is both the fixed control height and the side of each
        /// square button rectangle.
        /// </summary>
        private static Font font;
        private static int height;

        /// <summary>
        /// A straight two-point blend used for the normal and pressed centre looks; the hover look
        /// builds its own.
        /// </summary>
        private static Blend normalBlend;

        private static Image imgNextUp, imgNextOver, imgNextDown, imgNextDisable;
        private static Image imgPrevUp, imgPrevOver, imgPrevDown, imgPrevDisable;
        private static Image imgDecUp, imgDecOver, imgDecDown, imgDecDisable;
        private static Image imgIncUp, imgIncOver, imgIncDown, imgIncDisable;

        /// <summary>
        /// Drives auto-repeat of a held previous/next button; skipInterval is the repeat period in
        /// milliseconds after the first 500 ms delay.
        /// </summary>
        private Timer skipTimer;
        private int skipInterval;

        static SpeedSliderControl()
        {
            imgNextUp = Properties.Resources.slider_next_up;
            imgNextOver = Properties.Resources.slider_next_over;
            imgNextDown = Properties.Resources.slider_next_down;
            imgNextDisable = Properties.Resources.slider_next_disable;

            imgPrevUp = Properties.Resources.slider_prev_up;
            imgPrevOver = Properties.Resources.slider_prev_over;
            imgPrevDown = Properties.Resources.slider_prev_down;
            imgPrevDisable = Properties.Resources.slider_prev_disable;

            imgDecUp = Properties.Resources.slider_dec_up;
            imgDecOver = Properties.Resources.slider_dec_over;
            imgDecDown = Properties.Resources.slider_dec_down;
            imgDecDisable = Properties.Resources.slider_dec_disable;

            imgIncUp = Properties.Resources.slider_inc_up;
            imgIncOver = Properties.Resources.slider_inc_over;
            imgIncDown = Properties.Resources.slider_inc_down;
            imgIncDisable = Properties.Resources.slider_inc_disable;

            height = 16;
            font = new Font("Arial", 8);

            normalBlend = new Blend();
            normalBlend.Factors = new float[] { 0, 1 };
            normalBlend.Positions = new float[] { 0, 1 };
        }

        public SpeedSliderControl()
        {
            this.SetStyle(ControlStyles.UserPaint |
                ControlStyles.ResizeRedraw |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer, true);

            backBrush = new SolidBrush(Color.FromArgb(0xc0, 0xc0, 0xc0));
            // Both gradients run vertically from the top to the control height, and
            // UpdatePaintData later recolours these same brushes instead of replacing them.
            backGradBrush = new LinearGradientBrush(new Point(0, 0), new Point(0, height),
                Color.FromArgb(0xec, 0xef, 0xf4), Color.White);
            centerGradBrush = new LinearGradientBrush(new Point(0, 0), new Point(0, height),
                Color.White, Color.FromArgb(0xc7, 0xc8, 0xd6));

            skipInterval = 250;
            skipTimer = new Timer();
            skipTimer.Tick += new EventHandler(skipTimer_Tick);

            // Fires once 200 ms after the first value change of a drag and then stops, so handlers
            // see at most one ValueChanged per 200 ms while the slider is dragged.
            valueChangeTimer = new Timer();
            valueChangeTimer.Interval = 200;
            valueChangeTimer.Tick += new EventHandler(valueChangeTimer_Tick);

            // Delays tooltips until the pointer has rested 750 ms.
            toolTimer = new Timer();
            toolTimer.Interval = 750;
            toolTimer.Tick += new EventHandler(toolTimer_Tick);
            toolTip = new ToolTip();
            toolTip.ShowAlways = true;

            max = 2.5;
            min = -2.5;
            step = 0.1;

            Graphics g = this.CreateGraphics();
            // The centre box is as wide as the text "-8.8x" measured in the shared font plus 2,
            // rounded up to an even number so centerWidth / 2 centres it exactly.
            centerWidth = (int)Math.Ceiling((double)g.MeasureString((-8.8).ToString() + "x", font).Width) + 2;
            centerWidth += centerWidth % 2 == 0 ? 0 : 1;
            g.Dispose();

            this.Width = 150;
            // At this minimum width, with the value at 0 the slider group spans 2 * height +
            // centerWidth in the middle, leaving height + 10 pixels on each side: room for the
            // previous or next button plus a 10 pixel gap.
            this.MinimumSize = new Size(4 * height + centerWidth + 20, height);
            this.MaximumSize = new Size(int.MaxValue, height);

            allowPrevNext = true;
            // The control starts in its own disabled state with the disabled images; Value = 0
            // then lays out the slider rectangles for the 150 pixel width.
            enabled = false;
            noValue = false;
            centerState = 0;

            UpdatePaintData();

            imgPrev = imgPrevDisable;
            imgDec = imgDecDisable;
            imgInc = imgIncDisable;
            imgNext = imgNextDisable;

            this.Value = 0;
        }

        #endregion

        #region Events and Event-Wrappers

        /// <summary>
        /// The three events are stored in private delegates with synchronized add and remove; the
        /// control raises them by invoking those delegates directly.
        /// </summary>
        public event EventHandler BtnPrev
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { btnPrev += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { btnPrev -= value; }
        }
        public event EventHandler BtnNext
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { btnNext += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { btnNext -= value; }
        }
        public event EventHandler ValueChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { valueChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { valueChanged -= value; }
        }

        private EventHandler btnPrev, btnNext, valueChanged;
        private Timer valueChangeTimer;

        #endregion

        #region Methods

        /// <summary>
        /// Separate from the base Control.Enabled: it swaps the button images and brush colours,
        /// and the mouse handlers check the enabled field it sets.
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (value != enabled)
                {
                    if (value)
                    {
                        imgPrev = imgPrevUp;
                        imgDec = imgDecUp;
                        imgInc = imgIncUp;
                        imgNext = imgNextUp;
                    }
                    else
                    {
                        imgPrev = imgPrevDisable;
                        imgDec = imgDecDisable;
                        imgInc = imgIncDisable;
                        imgNext = imgNextDisable;
                    }

                    enabled = value;
                    UpdatePaintData();
                    Invalidate();
                }
            }
        }
        /// <summary>
        /// NaN switches the control to its no-value state: the number is hidden and the slider is
        /// placed as if the value were 0, with the field holding 0. Any other input leaves that
        /// state.
        /// </summary>
        public double Value
        {
            get { return value; }
            set
            {
                bool changeNoValue = false;
                double prevValue = this.value;

                if (double.IsNaN(value))
                {
                    value = 0;
                    if (!this.noValue)
                    {
                        this.noValue = true;
                        changeNoValue = true;
                    }
                }
                else
                {
                    if (this.noValue)
                    {
                        this.noValue = false;
                        changeNoValue = true;
                    }
                }

                // The fraction across the range picks the slider centre within a track that
                // excludes one button width at each end. Example with Width 150 and centerWidth
                // 30: value 0 gives v = 0.5 and 16 + 15 + 88 * 0.5 = 75.
                double v = (value - min) / (max - min);
                CenterPix = height + centerWidth / 2 + (int)((Width - 2 * height - centerWidth) * v);

                // The stored value comes back from CenterPix already clamped and snapped, so this
                // compares the result, not the argument; out-of-range input such as 10 ends as
                // 2.5.
                if (changeNoValue || this.value != prevValue)
                {
                    Invalidate();
                }
            }
        }
        public bool AllowPrevNext
        {
            set
            {
                allowPrevNext = value;
                this.Invalidate();
            }
        }
        public float SkipImageFps
        {
            set
            {
                // Example: 4 frames per second gives 250 ms, the default repeat period.
                skipInterval = (int)(1000f / value);
            }
        }
        #region Private Methods
        /// <summary>
        /// Setting a pixel centre lays out the decrement, centre and increment rectangles side by
        /// side and derives value from where they land; reading it returns the middle of that
        /// group.
        /// </summary>
        private int CenterPix
        {
            set
            {
                rectDec = new Rectangle(value - centerWidth / 2 - height, 0, height, height);

                // Keeps the whole group inside the control; it may cover the previous/next
                // rectangles, which are only used while the value is 0 and the group sits in the
                // middle.
                int maxPix = this.Width - centerWidth - 2 * height;
                if (rectDec.X < 0)
                    rectDec.X = 0;
                else if (rectDec.X > maxPix)
                    rectDec.X = maxPix;

                rectCenter = new Rectangle(rectDec.Right, 0, centerWidth, height);
                rectInc = new Rectangle(rectCenter.Right, 0, height, height);

                rectSlider = Rectangle.Union(rectDec, rectInc);

                // Continuing the example: rectDec.X = 75 - 15 - 16 = 44, the group is 62 wide, d =
                // 44 / 88 = 0.5, and min + Round(0.5 * 5 / 0.1) * 0.1 gives back 0.
                double d = (double)rectDec.X / (this.Width - rectSlider.Width);
                this.value = min + Math.Round(d * (max - min) / step) * step;
            }
            get { return rectSlider.X + rectSlider.Width / 2; }
        }
        /// <summary>
        /// centerState picks the centre look: 0 normal, 1 hover with flat bands at both ends of the
        /// gradient, anything else (2 while dragging) the reversed, pressed gradient. Disabled
        /// colours ignore centerState.
        /// </summary>
        private void UpdatePaintData()
        {
            if (enabled)
            {
                backBrush.Color = Color.FromArgb(0xc0, 0xc0, 0xc0);
                backGradBrush.LinearColors = new Color[] { Color.FromArgb(0xec, 0xef, 0xf4), Color.White };

                switch (centerState)
                {
                    case 0:
                        centerGradBrush.LinearColors = new Color[] { Color.White, Color.FromArgb(0xc7, 0xc8, 0xd6) };
                        centerGradBrush.Blend = normalBlend;
                        break;
                    case 1:
                        {
                            centerGradBrush.LinearColors = new Color[] { Color.White, Color.FromArgb(0xc7, 0xc8, 0xd6) };

                            Blend b = new Blend();
                            b.Positions = new float[] { 0, .2f, .8f, 1 };
                            b.Factors = new float[] { 0, 0, 1, 1 };
                            centerGradBrush.Blend = b;

                            break;
                        }
                    default:
                        centerGradBrush.LinearColors = new Color[] { Color.FromArgb(0xc7, 0xc8, 0xd6), Color.White };
                        centerGradBrush.Blend = normalBlend;
                        break;
                }
            }
            else
            {
                backBrush.Color = Color.FromArgb(0xc5, 0xc4, 0xbe);
                backGradBrush.LinearColors = new Color[] { Color.FromArgb(0xdd, 0xdd, 0xda), Color.FromArgb(0xe3, 0xe2, 0xde) };
                centerGradBrush.LinearColors = new Color[] { Color.FromArgb(0xed, 0xed, 0xe9), Color.FromArgb(0xd4, 0xd3, 0xd4) };
                centerGradBrush.Blend = normalBlend;
            }
        }
        /// <summary>
        /// While a button is held only that button changes, showing pressed when the pointer is
        /// over it and up when it has slid off; with nothing held, every part gets its hover or up
        /// image and the centre its hover state. Repaints only when something changed.
        /// </summary>
        private void UpdateImages(Point p)
        {
            Image newPrev = this.imgPrev, newDec = this.imgDec, newInc = this.imgInc, newNext = this.imgNext;
            int state = centerState;

            if (bPrevDown)
                newPrev = rectPrev.Contains(p) ? imgPrevDown : imgPrevUp;
            else if (bDecDown)
                newDec = rectDec.Contains(p) ? imgDecDown : imgDecUp;
            else if (bIncDown)
                newInc = rectInc.Contains(p) ? imgIncDown : imgIncUp;
            else if (bNextDown)
                newNext = rectNext.Contains(p) ? imgNextDown : imgNextUp;
            else
            {
                // The previous/next hover images only apply while the value is 0, the only state
                // in which those buttons are drawn.
                newPrev = (value == 0) && rectPrev.Contains(p) ? imgPrevOver : imgPrevUp;
                newNext = (value == 0) && rectNext.Contains(p) ? imgNextOver : imgNextUp;
                newDec = rectDec.Contains(p) ? imgDecOver : imgDecUp;
                newInc = rectInc.Contains(p) ? imgIncOver : imgIncUp;
                state = rectCenter.Contains(p) ? 1 : 0;
            }

            if (centerState != state)
            {
                centerState = state;
                UpdatePaintData();
                Invalidate();
            }

            if (imgPrev != newPrev || imgDec != newDec || imgInc != newInc || imgNext != newNext)
            {
                imgPrev = newPrev;
                imgDec = newDec;
                imgInc = newInc;
                imgNext = newNext;

                Invalidate();
            }
        }

        #endregion

        #endregion

        #region GUI-Events

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // Takes focus on any button press, before the enabled check.
            if (!this.Focused)
                this.Focus();

            if (enabled && e.Button == MouseButtons.Left)
            {
                toolTimer.Stop();
                toolTip.Hide(this);

                if (rectCenter.Contains(e.Location))
                {
                    bDragSlider = true;
                    xMousePrev = e.Location.X;
                    // NaN when there is no value, so the first drag step always counts as a change
                    // and raises ValueChanged.
                    valuePrev = noValue ? double.NaN : value;

                    centerState = 2;
                    UpdatePaintData();
                    Invalidate();
                }
                else if (rectDec.Contains(e.Location))
                {
                    // Decrement and increment only show the pressed image here; the step is taken
                    // on release inside the same rectangle.
                    imgDec = imgDecDown;
                    bDecDown = true;
                    Invalidate();
                }
                else if (rectInc.Contains(e.Location))
                {
                    imgInc = imgIncDown;
                    bIncDown = true;
                    Invalidate();
                }
                else if (allowPrevNext && !noValue && value == 0)
                {
                    // These buttons respond only under the same condition OnPaint uses to draw
                    // them.
                    if (rectPrev.Contains(e.Location))
                    {
                        imgPrev = imgPrevDown;
                        bPrevDown = true;
                        Invalidate();

                        // The first auto-repeat comes after 500 ms; Tag true records that no
                        // repeat has fired yet, which OnMouseUp checks before firing a single
                        // step.
                        skipTimer.Interval = 500;
                        skipTimer.Tag = true;
                        skipTimer.Start();
                    }
                    else if (rectNext.Contains(e.Location))
                    {
                        imgNext = imgNextDown;
                        bNextDown = true;
                        Invalidate();

                        skipTimer.Interval = 500;
                        skipTimer.Tag = true;
                        skipTimer.Start();
                    }
                }
            }
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (enabled)
            {
                if (bDragSlider)
                {
                    int prevCenterPix = CenterPix;
                    // The slider follows the pointer's horizontal movement since the last accepted
                    // position. xMousePrev only advances when the position really changed, so once
                    // the slider is clamped at an end, the pointer must come back to where it
                    // stopped before the slider moves again.
                    CenterPix = prevCenterPix + e.Location.X - xMousePrev;
                    if (prevCenterPix != CenterPix)
                    {
                        xMousePrev = e.Location.X;
                        Invalidate();

                        if (noValue)
                            noValue = false;

                        if (valuePrev != value)
                        {
                            valuePrev = value;
                            // Starting only when idle means continued dragging does not postpone
                            // the event; the tick raises it and stops the timer.
                            if (!valueChangeTimer.Enabled)
                                valueChangeTimer.Start();
                        }
                    }
                }
                else
                {
                    // The first move after a tooltip appears only clears the flag, leaving the tip
                    // up; later moves hide it and restart the 750 ms wait.
                    if (tooltipShown)
                        tooltipShown = false;
                    else
                    {
                        toolTimer.Stop();
                        toolTimer.Start();
                        toolTip.Hide(this);
                    }

                    UpdateImages(e.Location);
                }
            }
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            if (enabled && e.Button == MouseButtons.Left)
            {
                if (bDecDown)
                {
                    if (rectDec.Contains(e.Location))
                    {
                        double prevValue = noValue ? Double.NaN : value;
                        // Steps down to the next whole number, or by one when already whole: 1.3
                        // gives 1.0, 1.0 gives 0.0, and in the no-value state 0 gives -1. The
                        // Value setter then clamps and snaps.
                        double v = Math.Floor(value);
                        this.Value = (v == value) ? value - 1 : v;
                        if (value != prevValue)
                        {
                            // The button has moved with the slider, so the cursor is put on its
                            // new centre to let repeated clicks keep hitting it; the event is
                            // raised now rather than through the timer.
                            Cursor.Position = Point.Add(PointToScreen(rectDec.Location), new Size(height / 2, height / 2));
                            valueChangeTimer_Tick(this, new EventArgs());
                        }
                    }
                }
                else if (bIncDown)
                {
                    if (rectInc.Contains(e.Location))
                    {
                        double prevValue = noValue ? Double.NaN : value;
                        // Mirror of the decrement: 1.3 gives 2.0, 2.0 gives 3.0 which the setter
                        // clamps to 2.5, and 2.5 clamps back to 2.5 so no event is raised.
                        double v = Math.Ceiling(value);
                        this.Value = (v == value) ? value + 1 : v;
                        if (value != prevValue)
                        {
                            Cursor.Position = Point.Add(PointToScreen(rectInc.Location), new Size(height / 2, height / 2));
                            valueChangeTimer_Tick(this, new EventArgs());
                        }
                    }
                }
                else if (bPrevDown)
                {
                    skipTimer.Stop();
                    // A single step fires only on release over the button and only if no
                    // auto-repeat has fired, so holding does not add one extra step at the end.
                    if (btnPrev != null && rectPrev.Contains(e.Location) && (bool)skipTimer.Tag)
                        btnPrev(this, new EventArgs());
                }
                else if (bNextDown)
                {
                    skipTimer.Stop();
                    if (btnNext != null && rectNext.Contains(e.Location) && (bool)skipTimer.Tag)
                        btnNext(this, new EventArgs());
                }
                else if (bDragSlider)
                {
                    // Applies the last bit of drag movement and raises any pending change at once;
                    // valuePrev was kept current by OnMouseMove.
                    int prevCenterPix = CenterPix;
                    CenterPix = prevCenterPix + e.Location.X - xMousePrev;
                    if (prevCenterPix != CenterPix)
                    {
                        this.Invalidate();
                        if (valuePrev != value)
                        {
                            this.valueChangeTimer_Tick(this, new EventArgs());
                        }
                    }
                }

                // Every press and drag flag is cleared so UpdateImages recomputes the hover look
                // for where the pointer was released.
                bDecDown = false;
                bIncDown = false;
                bPrevDown = false;
                bNextDown = false;
                bDragSlider = false;

                UpdateImages(e.Location);
            }
        }
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);

            if (enabled && e.Button == MouseButtons.Left)
            {
                if (rectCenter.Contains(e.Location))
                {
                    // Resets to 0 and raises ValueChanged only if the stored number changed.
                    double prevValue = value;
                    this.Value = 0;
                    if (prevValue != value)
                    {
                        valueChangeTimer_Tick(this, new EventArgs());
                    }
                }
            }
        }
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            if (enabled)
            {
                toolTimer.Stop();
                toolTip.Hide(this);

                if (centerState != 0)
                {
                    centerState = 0;
                    UpdatePaintData();
                }

                // Leaving the control drops all hover and centre highlights back to the normal
                // look.
                imgPrev = imgPrevUp;
                imgDec = imgDecUp;
                imgInc = imgIncUp;
                imgNext = imgNextUp;

                Invalidate();
            }
        }
        void toolTimer_Tick(object sender, EventArgs e)
        {
            toolTimer.Stop();
            tooltipShown = true;

            // Tooltips appear 24 pixels below the pointer for 10 seconds and name the part under
            // it; previous/next are only described while the value is 0.
            System.Drawing.Size offset = new Size(0, 24);
            Point p = PointToClient(Cursor.Position);
            if (rectCenter.Contains(p))
                toolTip.Show(qualelia.View.velveNor.Properties.Resources.DisplaySpeed, this,
                    Point.Add(p, offset), 10000);
            else if (rectDec.Contains(p))
                toolTip.Show(qualelia.View.velveNor.Properties.Resources.DecreaseSpeed, this,
                    Point.Add(p, offset), 10000);
            else if (rectInc.Contains(p))
                toolTip.Show(qualelia.View.velveNor.Properties.Resources.IncreaseSpeed, this,
                    Point.Add(p, offset), 10000);
            else if (!noValue && value == 0)
            {
                if (rectPrev.Contains(p))
                    toolTip.Show(qualelia.View.velveNor.Properties.Resources.PrevImage, this,
                        Point.Add(p, offset), 10000);
                else if (rectNext.Contains(p))
                    toolTip.Show(qualelia.View.velveNor.Properties.Resources.NextImage, this,
                        Point.Add(p, offset), 10000);
            }
        }
        void valueChangeTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first means direct calls from the click handlers also cancel a pending drag
            // event, so the same change is not reported twice.
            valueChangeTimer.Stop();
            if (valueChanged != null)
                valueChanged(this, new EventArgs());
        }
        void skipTimer_Tick(object sender, EventArgs e)
        {
            EventHandler handler = null;
            if (bPrevDown)
                handler = btnPrev;
            else if (bNextDown)
                handler = btnNext;

            if (handler != null)
            {
                handler(this, new EventArgs());

                // After the first repeat, Tag false stops OnMouseUp from adding a step, and the
                // timer switches from the 500 ms delay to skipInterval.
                skipTimer.Tag = false;
                skipTimer.Interval = skipInterval;
            }
        }

        #endregion

        #region GUI-Related Data Members


        /// <summary>
        /// Per-instance brushes recoloured by UpdatePaintData for the enabled, disabled and centre
        /// states.
        /// </summary>
        private SolidBrush backBrush;
        private LinearGradientBrush backGradBrush;
        private LinearGradientBrush centerGradBrush;
        #endregion

        private double min, max;
        private double step;
        private Image imgPrev, imgDec, imgInc, imgNext;
        /// <summary>
        /// rectPrev and rectNext are fixed at the ends by OnResize; rectDec, rectCenter, rectInc
        /// and their union rectSlider move with the value through CenterPix.
        /// </summary>
        private Rectangle rectPrev, rectDec, rectCenter, rectInc, rectNext, rectSlider;

        private bool enabled;
        private int xMousePrev;
        private double valuePrev;
        private bool bPrevDown, bDecDown;
        private bool bIncDown, bNextDown;
        private bool bDragSlider;
        private bool tooltipShown;
        /// <summary>
        /// While noValue is true the value field holds 0, the number is not drawn and previous/next
        /// are hidden.
        /// </summary>
        private bool noValue;
        private double value;
        private int centerWidth;
        private int centerState;
        private bool allowPrevNext;

        private Timer toolTimer;
        ToolTip toolTip;

        /// <summary>
        /// Height is always forced to the fixed 16 pixels; only the width can be changed.
        /// </summary>
        public override System.Drawing.Size MinimumSize
        {
            get { return base.MinimumSize; }
            set { base.MinimumSize = new Size(value.Width, height); }
        }
        public override System.Drawing.Size MaximumSize
        {
            get { return base.MaximumSize; }
            set { base.MaximumSize = new Size(value.Width, height); }
        }
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            this.rectPrev = new Rectangle(0, 0, height, height);
            this.rectNext = new Rectangle(this.Width - height, 0, height, height);
            // Reassigning the current value repositions the slider for the new width.
            this.Value = this.value;
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.FillRectangle(centerGradBrush, Rectangle.Inflate(rectCenter, -1, -1));
            e.Graphics.DrawImage(imgDec, rectDec.Location);
            e.Graphics.DrawImage(imgInc, rectInc.Location);

            if (allowPrevNext && !noValue && value == 0)
            {
                e.Graphics.DrawImage(imgPrev, rectPrev.Location);
                e.Graphics.DrawImage(imgNext, rectNext.Location);
            }

            if (!noValue && enabled)
            {
                // Shown with one decimal, such as 1.3x, horizontally centred in the centre box.
                string text = this.value.ToString("f1") + "x";
                SizeF textSize = e.Graphics.MeasureString(text, font);
                e.Graphics.DrawString(text, font, Brushes.Black,
                    new PointF(rectCenter.X + (rectCenter.Width - textSize.Width) / 2, 1));
            }
        }
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // The whole clip is filled with the border colour and the gradient is drawn 1 pixel
            // inside, leaving a 1 pixel border.
            e.Graphics.FillRectangle(backBrush, e.ClipRectangle);
            e.Graphics.FillRectangle(backGradBrush, new Rectangle(1, 1, Width - 2, Height - 2));
        }
        protected override void Dispose(bool disposing)
        {
            // Only the per-instance timers, tooltip and brushes are released; the static images
            // and font are shared by all instances and stay.
            if (disposing)
            {
                skipTimer.Dispose();
                valueChangeTimer.Dispose();
                toolTimer.Dispose();
                toolTip.Dispose();
                backBrush.Dispose();
                backGradBrush.Dispose();
                centerGradBrush.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Lets the slider sit in a ToolStrip; the new Control property returns the hosted control
    /// already typed as SpeedSliderControl.
    /// </summary>
    [ToolboxItem(false)]
    internal class SpeedSliderStrip: ToolStripControlHost
    {
        SpeedSliderControl speedControl;

        public SpeedSliderStrip()
            : base(new SpeedSliderControl())
        {
            this.speedControl = (SpeedSliderControl)base.Control;
        }
        public SpeedSliderStrip(SpeedSliderControl speedControl)
            : base(speedControl)
        {
            this.speedControl = speedControl;
        }

        public new SpeedSliderControl Control
        {
            get { return speedControl; }
        }
    }
}
