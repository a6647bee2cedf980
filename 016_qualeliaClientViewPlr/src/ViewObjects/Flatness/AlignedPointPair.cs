/*
 * Point pair whose aligned coordinates map straight to X and Y when vertical and swap them
 * otherwise, so one value set can be plotted either way.
 */
namespace qualelia.Client.View.Plr.ViewObjects.Flatness
{
	class AlignedPointPair : ZedGraph.PointPair
	{
		public AlignedPointPair(Alignment align)
		{
			this.align = align;
		}

		public AlignedPointPair(Alignment align, double x, double y)
		{
			this.align = align;
			XAligned = x;
			YAligned = y;
		}

		private void Flip()
		{
			double d = base.X;
			base.X = base.Y;
			base.Y = d;
		}

		/// <summary>
		/// A change swaps the stored X and Y, so the aligned values stay fixed; vertical (2, 5)
		/// becomes horizontal with X 5 and Y 2.
		/// </summary>
		public Alignment Alignment
		{
			get { return align; }
			set { if (align != value) { align = value; Flip(); } }
		}

		public double YAligned
		{
			get { if (align == Alignment.vertical) return base.Y; else return base.X; }
			set { if (align == Alignment.vertical) base.Y = value; else base.X = value; }
		}

		public double XAligned
		{
			get { if (align == Alignment.vertical) return base.X; else return base.Y; }
			set { if (align == Alignment.vertical) base.X = value; else base.Y = value; }
		}

		Alignment align;
	}
}
