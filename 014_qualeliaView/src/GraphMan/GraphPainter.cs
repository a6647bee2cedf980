/*
 * Paints the channels of one graph. A template method in the base class calls begin, paint and end
 * hooks for every eligible channel of every y axis; the line painter turns those calls into pixel
 * geometry. Before Paint, the caller supplies an Iterator and x scaling (pixel = ax*x + bx). The
 * base PaintChannel hands the channel's work to the Iterator. The line painter keeps per-channel
 * state between BeginChannel and EndChannel: pen, brushes, y scaling, parser, and the stacking
 * position of digital traces.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using qualelia.Client.Data;
using qualelia.Logging;
using qualelia.View.Common;
using qualelia.View.Utility;

namespace qualelia.View.GraphMan
{
   /// <summary>
   /// Base painter: it walks the channels and keeps the x scaling and drawing surface that
   /// subclasses use.
   /// </summary>
   public abstract class GraphPainter
    {
        protected Graphics g;
        protected Rectangle clipRectangle;
        protected Graph graph;
        protected GraphContent content;
        protected double ax, bx;
        protected long xReference;

        public IGraphPainterIterator Iterator;

        public abstract void DrawPoint(double x, double y);
        public abstract void DrawSample(double x, double y);
        public abstract void DrawText(double x, string text);
        public abstract void SetColor(int colorIndex);

        protected virtual bool BeginPaint() { return true; }
        protected virtual void EndPaint() { }
        /// <summary>
        /// By default a channel is painted only when it is visible.
        /// </summary>
        protected virtual bool BeginChannel(ChannelRef pChannel) { return pChannel.bVisible; }
        protected virtual void PaintChannel(ChannelRef pChannel) { Iterator.Iterate(); }
        protected virtual void EndChannel(ChannelRef pChannel) { }

        public GraphPainter(GraphContent graphContent, Graphics graphics, Rectangle clip)
        {
            content = graphContent;
            graph = graphContent.graph;
            g = graphics;
            clipRectangle = clip;
        }

        /// <summary>
        /// Skips text and vector channels unless the manager is in PlrMode. EndChannel runs only
        /// for channels whose BeginChannel returned true. EndPaint runs in a finally block, so it
        /// runs whenever BeginPaint succeeded, even if a channel throws.
        /// </summary>
        public void Paint()
        {
            if (BeginPaint())
            {
                try
                {
                    bool isPlrMode = graph.manager.PlrMode;
                    foreach (YAxis yaxis in graph.yAxises)
                        foreach (ChannelRef pChannel in yaxis.channelRefs)
                        {
                            if (isPlrMode || !(pChannel.IsText || pChannel.IsVector))
                            {
                                if (BeginChannel(pChannel))
                                {
                                    PaintChannel(pChannel);
                                    EndChannel(pChannel);
                                }
                            }
                        }
                }
                finally
                {
                    EndPaint();
                }
            }
        }

        public System.Drawing.Graphics Graphics
        {
            get { return g; }
        }

        /// <summary>
        /// The x reference also goes to the Iterator, but only if one is already assigned. An
        /// Iterator set later does not get it.
        /// </summary>
        public void SetXScaling(double scaleGain, double scaleOffset, long xRef)
        {
            ax = scaleGain;
            bx = scaleOffset;
            xReference = xRef;
            if(Iterator != null) Iterator.XReference = xRef;
        }

        public void GetXScaling(out double scaleGain, out double scaleOffset)
        {
            scaleGain = ax;
            scaleOffset = bx;
        }
    }

    public class GraphPainterLine :GraphPainter
    {
        /// <summary>
        /// Points are clamped to ±16384 pixels, so coordinates far off screen still become bounded
        /// segments.
        /// </summary>
        const float PixelLimit = 16384.0f;
        protected PolyLine polyLine;
        protected float digYvalLow, digYvalHigh, digYheight;
        protected IPixelParser parser;
        protected Pen penChannel;
        protected Brush fillBrush, sampleBrush;
        protected bool bDigital;
        protected XAxis xAxis;
        protected bool bHorizontal;
        protected float textPos;
        private ChannelRef channel;
        private double ay, by;

        public GraphPainterLine(GraphContent content, Graphics graphics, Rectangle clip) :base(content, graphics, clip)
        {
            xAxis = content.graph.xAxis;
        }

        protected override bool BeginPaint()
        {
            content.DrawBackground(g);
            content.DrawGridLines(g);

            bHorizontal = graph.manager.IsLayoutHorizontal;
            // Capacity is two points per clip column plus slack, for the min/max pairs produced
            // per pixel column.
            polyLine = new PolyLine(clipRectangle.Width * 2 + 10, bHorizontal);
            float fontHeight = graph.gdi.axisFontSize.Height;

            YAxis yAxis = graph.yAxises[0];
            // Finds where the first digital trace goes, using the value per pixel of the first y
            // axis. The low level sits NrDigital font heights minus half a font height from the
            // axis start; the high level is two thirds of a font height beyond that.
            double yPos = (yAxis.Y - yAxis.X) / yAxis.pixelRange;
            double yVal = yAxis.X + (fontHeight * graph.yAxises[0].NrDigital - fontHeight / 2) * yPos;

            digYvalLow = (int)(yAxis.ScaleToPixel(yVal) + 0.5);
            digYvalHigh = (int)(yAxis.ScaleToPixel(yVal + fontHeight * 2 / 3 * yPos) + 0.5);
            digYheight = (int)(fontHeight + 0.5);
            // The stepping direction flips in horizontal layout. Each EndChannel moves the next
            // digital trace one font height further along.
            if (bHorizontal) digYheight *= -1;

            // Text is drawn five pixels in from the bottom in horizontal layout, or from the left
            // edge otherwise.
            if (bHorizontal)
                textPos = content.Height - 5;
            else
                textPos = 5;
            
            return true;
        }

        protected override bool BeginChannel(ChannelRef channel)
        {
            this.channel = channel;
            bDigital = channel.Digital;

            polyLine.UseGdi = false;

            if (!bDigital)
            {
                //set smoothing mode
                g.SmoothingMode = content.manager.SmoothingMode;

                // GDI line drawing is used only for analog channels, and only when not printing,
                // not in HighQuality mode, and on the Win32NT platform.
                if (!content.Printing && content.manager.SmoothingMode != PaintMode.HighQuality && Environment.OSVersion.Platform == PlatformID.Win32NT)
                    polyLine.UseGdi = true;
            }

            penChannel = graph.gdi.penChannel[channel.ColorIndex];
            // The pen belongs to the shared GDI resources, so setting its width here affects every
            // later user of that colour index.
            penChannel.Width = channel.PenWidth;
            fillBrush = graph.gdi.fillBrush[channel.ColorIndex];
            // Created for each channel and disposed either just below when the channel has no data
            // or in EndChannel. Paint calls EndChannel only when this method returns true.
            sampleBrush = new SolidBrush(penChannel.Color);

            channel.yAxis.GetScalingFactors(out ay, out by);

            polyLine.Clear();
            polyLine.Filled = channel.Filled;
            if (bHorizontal)
            {
                if (bDigital && graph.manager.Config.ShowDigitalOnTop)
                {
                    // With ShowDigitalOnTop, digital traces are placed from the channel's legend
                    // rectangle, not from the stacked axis position.
                    digYvalLow = channel.rectLegend.Top + GraphLegend.InnerOffset + graph.gdi.axisFontSize.Height;
                    digYvalHigh = (int) (digYvalLow - graph.gdi.axisFontSize.Height * 2 / 3 + 0.5);
                }
                // The baseline for filling: the digital low level, or by, which is the pixel of
                // value 0.
                polyLine.ZeroValue = channel.Digital ? digYvalLow : (float)by;
                // Right-to-left and bottom-to-top layouts use the rounding parsers; the other
                // layouts use the plain min/max parsers.
                if (graph.manager.LayoutType == LayoutType.RightToLeft)
                    parser = new HorizontalRoundingMinMaxParser(polyLine);
                else
                    parser = new HorizontalMinMaxParser(polyLine);
            }
            else
            {
                polyLine.ZeroValue = channel.Digital ? digYvalLow : (float)by;
                if (graph.manager.LayoutType == LayoutType.BottomToTop)
                    parser = new VerticalRoundingMinMaxParser(polyLine);
                else
                    parser = new VerticalMinMaxParser(polyLine);
            }
            bool bHasDataForChannel = Iterator.Init(channel, 0);
            Iterator.DrawSingleSamples = false;
            if(!bDigital)
            {
                IChannelData data = channel.GetData();
                if(data!= null)
                {
                    // Analog channels with few samples in view are drawn with sample dots. For
                    // example, a 300-tick range with a timebase of 10 gives 30 samples; on an
                    // 800-pixel wide plot the threshold is 40, so dots are drawn.
                    int samplesInRange = (int) (graph.xAxis.Range.Range.Ticks / data.Timebase);
                    if (samplesInRange < content.Width / 20)
                        Iterator.DrawSingleSamples = true;
                }
            }
            if (!bHasDataForChannel) sampleBrush.Dispose();
            return bHasDataForChannel;
        }

        protected override void EndChannel(ChannelRef channel)
        {
            // Flushes pending pixel columns before closing the line, so the last points are drawn.
            parser.FlushToLine();
            polyLine.EndLine(g, penChannel, fillBrush);

            if (bDigital)
            {
                digYvalHigh -= digYheight;
                digYvalLow -= digYheight;
            }

            //restore smoothing mode to default
            g.SmoothingMode = SmoothingMode.Default;

            sampleBrush.Dispose(); 
        }

        protected override void EndPaint()
        {
            polyLine = null;
        }

        /// <summary>
        /// A NaN value ends the current segment and resets the parser, leaving a gap in the trace.
        /// </summary>
        public override void DrawPoint(double x, double y)
        {
            if (Double.IsNaN(y))
            {
                parser.FlushToLine();
                parser.Reset();
                polyLine.EndLine(g, penChannel, fillBrush);
                return;
            } 
            
            float xPixel = (float)(ax * x + bx);
            float yPixel;
            if (bDigital)
            {
                // Digital values of 0.5 or more map to the high level; anything lower maps to the
                // low level.
                yPixel = y >= 0.5 ? digYvalHigh : digYvalLow;
            }
            else
            {
                yPixel = (float)(ay * y + by);
            }

            if (Single.IsNaN(xPixel) || Single.IsNaN(yPixel))
                return;

            xPixel = Math.Min(PixelLimit, Math.Max(xPixel, -PixelLimit));
            yPixel = Math.Min(PixelLimit, Math.Max(yPixel, -PixelLimit));
            parser.Add(xPixel, yPixel);
        }

        /// <summary>
        /// In horizontal layout, x is the horizontal pixel; in vertical layout the two coordinates
        /// swap. Samples more than 10000 pixels out are skipped.
        /// </summary>
        public override void DrawSample(double x, double y)
        {
            if (double.IsNaN(y)) return;

            float pixelOne, pixelTwo;
            if (bHorizontal)
            {
                pixelOne = (float)(ax * x + bx);
                pixelTwo = (float)(ay * y + by);

            }
            else
            {
                pixelTwo = (float)(ax * x + bx);
                pixelOne = (float)(ay * y + by);
            }

            if (Single.IsNaN(pixelOne) || Single.IsNaN(pixelTwo)) return;
            if(Math.Abs(pixelOne)>= 10000 || Math.Abs(pixelTwo) >= 10000) return;

            SmoothingMode oldMode = g.SmoothingMode;
            // The 5-pixel dot centred on the truncated point is drawn with HighSpeed smoothing. A
            // failure is logged but not rethrown, and the previous mode is restored either way.
            g.SmoothingMode = SmoothingMode.HighSpeed;
            try
            {
                g.FillEllipse(sampleBrush, (float)(Math.Truncate(pixelOne)) - 2.5f, (float)(Math.Truncate(pixelTwo)) - 2.5f, 5.0f, 5.0f);
            }
            catch (Exception e)
            {
                qualeliaLogger.Log(qualelia.Logging.Level.Exception, e.Message);
            }
            g.SmoothingMode = oldMode;

        }

        public override void DrawText(double x, string text)
        {
            if (String.IsNullOrEmpty(text)) return;
            float pixelOne = (float)(ax * x + bx);

            if (Single.IsNaN(pixelOne) || Math.Abs(pixelOne) >= 10000)
                return;

            // In horizontal layout the text is rotated -90 degrees and moved to the sample's x and
            // textPos, so it reads upward from near the bottom. In vertical layout it is drawn one
            // font height above the sample's position.
            if (bHorizontal)
            {
                GraphicsState state = g.Save();
                g.RotateTransform(-90);
                g.TranslateTransform(pixelOne, textPos, MatrixOrder.Append);
                g.DrawString(text, graph.gdi.fontText, sampleBrush, 0, 0);
                g.Restore(state);
            }
            else
            {
                g.DrawString(text, graph.gdi.fontText, sampleBrush, textPos, pixelOne - graph.gdi.fontText.Height);
            }
        }

        /// <summary>
        /// Clamps the index into the palette and does nothing if the pen is already in use.
        /// Otherwise it finishes the open segment with the old pen, so the new colour applies only
        /// to points added afterwards.
        /// </summary>
        public override void SetColor(int colorIndex)
        {
            colorIndex = Math.Max(0, Math.Min(graph.gdi.brushChannel.Length - 1, colorIndex));
            if (penChannel == graph.gdi.penChannel[colorIndex]) return;

            parser.FlushToLine();
            parser.Reset();
            polyLine.EndLine(g, penChannel, fillBrush);
            penChannel = graph.gdi.penChannel[colorIndex];
            penChannel.Width = channel.PenWidth;
            fillBrush = graph.gdi.fillBrush[colorIndex];
            if(sampleBrush != null)
            {
                sampleBrush.Dispose();
                sampleBrush = new SolidBrush(penChannel.Color);
            }
        }
    }
}
