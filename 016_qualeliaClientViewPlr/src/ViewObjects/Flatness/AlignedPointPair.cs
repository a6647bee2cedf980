namespace qualelia.Client.View.Plr.ViewObjects.Flatness
{
	class AlignedPointPair : qualelia.Graph.PointPair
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

		public Alignment Alignment
		{
			get { return align; }
			set { if (align != value) { align = value; Flip(); } }
		}

		public double YAligned
		{
			get { if (align == Alignment.Vertical) return base.Y; else return base.X; }
			set { if (align == Alignment.Vertical) base.Y = value; else base.X = value; }
		}

		public double XAligned
		{
			get { if (align == Alignment.Vertical) return base.X; else return base.Y; }
			set { if (align == Alignment.Vertical) base.X = value; else base.Y = value; }
		}

		Alignment align;
	}
}
