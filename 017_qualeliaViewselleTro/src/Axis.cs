using System;
using System.Collections.Generic;
using System.Drawing;
using qualelia.View.selleTro;

namespace qualelia.View.selleTro
{
	/// <summary>
	/// Base class for axes in the scope control.
	/// A scope control has 4 available axes : top, bottom, left, right.
	/// Top or bottom must contain a curve of type AxisBase.
	/// Adjacent to an AxisBase-containing axis, a number of AxisValue-containing axes 
	/// can exist.
	/// </summary>
	internal abstract class Axis : IDisposable
	{
		public bool IsZoomed
		{
			get { return (zoomStack.Count > 0); }
		}

		public bool AllowMouseEvents
		{
			get
			{
				if (this is AxisValue)
					return (IsZoomed || (this as AxisValue).Mode == AxisValueMode.Manual);
				else 
					return ((this as AxisBase).Mode == AxisBaseMode.Time || IsZoomed || ((this as AxisBase).Settings.valueMode == AxisValueMode.Manual));
			}
		}

		/// <summary>
		/// Gets a reference to the scale currently in use for this axix
		/// </summary>
		public AxisScale CurrentScale
		{
			get
			{
				if (IsZoomed)
					return zoomStack[zoomStack.Count - 1];
				else
					return Scale;
			}
		}
		/// <summary>
		/// Zooms this axis, using the pixels as coordinates for zoom
		/// </summary>
		/// <param name="pixFrom">first pixel of zoom interval</param>
		/// <param name="pixTo">last pixel of zoom interval</param>
		public void Zoom(int pixFrom, int pixTo)
		{
			//clone
			AxisScale zoom = CurrentScale.Clone();
			//apply zoom
			zoom.Zoom(pixFrom, pixTo);
			//Add zoom to stack
			zoomStack.Add(zoom);
		}

		/// <summary>
		/// Undo the last zoom action on the current axis
		/// </summary>
		public void ZoomUndo()
		{
			if (IsZoomed)
			{
				//remove the top zoom
				zoomStack.RemoveAt(zoomStack.Count - 1);
			}
		}
		/// <summary>
		/// Undo all zooms on the current axis
		/// </summary>
		public void ZoomClear()
		{
			if (IsZoomed)
			{
				zoomStack.Clear();
			}
		}
		/// <summary>
		/// Draws gridlines on this axis using current layout, clips to clipbounds
		/// </summary>
		/// <param name="gfx">graphics device to use for painting</param>
		public void PaintGridLines(Graphics gfx)
		{
			ScaleTick[] ticks = Layout.Ticks;
			if (ticks == null || ticks.Length == 0)
				return;

			Pen gridPen = ScopeManager.Res.gridPen;
			if (Layout.Align == Alignment.Horizontal)
			{
				for (int i = 0; i < ticks.Length; i++)
				{
					ScaleTick t = ticks[i];
					if (gfx.ClipBounds.Left <= t.pos && t.pos < gfx.ClipBounds.Right)
						gfx.DrawLine(gridPen, t.pos, ScopeManager.Chart.ClientRectangle.Top, t.pos, ScopeManager.Chart.ClientRectangle.Bottom);
				}
			}
			else
			{
				for (int i = 0; i < ticks.Length; i++)
				{
					ScaleTick t = ticks[i];
					if (gfx.ClipBounds.Top <= t.pos && t.pos < gfx.ClipBounds.Bottom)
						gfx.DrawLine(gridPen, ScopeManager.Chart.ClientRectangle.Left, t.pos, ScopeManager.Chart.ClientRectangle.Right, t.pos);
				}
			}

		}

		protected List<AxisScale> zoomStack = new List<AxisScale>();

		public abstract AxisScale Scale
		{
			get;
		}
		public abstract AxisLayout Layout
		{
			get;
		}

		public abstract AxisControl Control
		{
			get;
		}

		/// <summary>
		/// Reference to the datastructure where all signal-caches can be found.
		/// </summary>
		public abstract ScopeManager ScopeManager
		{
			get;
		}

		public abstract bool IsAutoScaleable();

		public abstract bool AutoScale();

		public abstract void Dispose();
	}
}
