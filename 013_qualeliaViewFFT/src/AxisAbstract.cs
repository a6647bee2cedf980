/*
 * Defines the contract shared by plot axes and a zoom layer on top of it. AxisZoom keeps a stack
 * of zoomed scales. Each new level is cloned from the current one and narrowed to a pixel span.
 * CurrentScale is the top of that stack, or the base Scale when the stack is empty. Undo pops one
 * level.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace qualelia.View.FFT
{
	abstract class Axis
	{
        public abstract Manager Manager { get; }
        public abstract ScaleDouble Scale { get; }
        public abstract ScaleDouble CurrentScale { get; }
        public abstract AxisLayout Layout { get; }
        public abstract AxisControl Control { get; }
        public abstract Position PrefPos { get; }
        public abstract bool AutoScale();
        public abstract bool AllowMouseEvents();
        public abstract bool IsAlone();
	}

	abstract class AxisZoom : Axis
	{
		protected List<ScaleDouble> zoomStack;

		public AxisZoom()
		{
			zoomStack = new List<ScaleDouble>(2);
		}

		public bool IsZoomed()
		{
			return zoomStack.Count > 0;
		}

        public override ScaleDouble CurrentScale
        {
            get { return zoomStack.Count > 0 ? zoomStack[zoomStack.Count - 1] : Scale; }
        }

		public void Zoom(int pixFrom, int pixTo)
		{
			// Cloning first means Zoom never narrows the scale below it, so undo can return to it.
			ScaleDouble sd = CurrentScale.Clone();
			sd.Zoom(pixFrom, pixTo);
			zoomStack.Add(sd);
		}
		public void ZoomUndo()
		{
			if (zoomStack.Count > 0)
				zoomStack.RemoveAt(zoomStack.Count - 1);
		}
		public void ZoomClear()
		{
			zoomStack.Clear();
		}
	}
}
