/*
 * Draws the 2D graph: it picks a length-based or time-based painter iterator from the X axis type,
 * clips and scales the painter for the invalidated region, and turns signal bars off.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

using DevExpress.XtraEditors;

using qualelia.Client.Data;

namespace qualelia.View.GraphMan
{
	public class Graph2DContent : GraphContent
	{
		public Graph2DContent(Graph graph) :
			base(graph)
		{
		}

		protected override GraphPainter CreatePainter(PaintEventArgs e)
		{
			GraphPainter2D prtr = new GraphPainter2D(this, e.Graphics, e.ClipRectangle);
			// A PlrLengthAxis means the X axis measures length, so the length iterator walks the
			// data; any other axis type uses time.
			if (_graph.xAxis as PlrLengthAxis != null)
				prtr.Iterator = new GraphPainterIteratorLength(_graph, prtr);
			else
				prtr.Iterator = new GraphPainterIteratorTime(_graph, prtr);
			return prtr;
		}

		protected override void DrawSignals(GraphPainter pPainter, Rectangle invalidRect, qualelia.Client.Data.TimeRange invalidRange, long xRef, double scaleGain, double scaleOffset)
		{
			if(Printing) //restrict print margins even more
			{
				Rectangle rect = invalidRect;
				// Manager edges are turned into this control's coordinates. For example,
				// manager.Bottom 500 and Top 100 give a limit of 400, so a rect with Top 350 and
				// Height 100 is cut to Height 50.
				if (rect.Bottom > manager.Bottom - Top)
					rect.Height = manager.Bottom - Top - rect.Top;
				if (rect.Right > manager.Right - Left)
					rect.Width = manager.Right - Left - rect.Left;
				if (rect.Height <= 0 || rect.Width <= 0)
					return;
				pPainter.Graphics.SetClip(rect);
			}
			else
				pPainter.Graphics.SetClip(invalidRect);

			pPainter.SetXScaling(scaleGain,scaleOffset,xRef);
			pPainter.Iterator.InvalidRange =invalidRange;
			((GraphPainter2D)pPainter).UpdateRect = Rectangle.Intersect(invalidRect, rectInner);

			pPainter.Paint();
		}

		protected override void DrawSignalBars(Graphics g, bool bHorizontal, int offset)
		{ //no bars
		}

		public override void UpdateSignalBars()
		{ //no bars
		}
	}
}
