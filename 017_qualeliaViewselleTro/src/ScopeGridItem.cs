using System;

namespace qualelia.View.selleTro
{
	/// <summary>
	/// One row of the signal grid: the curve, its display name and the marker values.
	/// Trig and Tree are painted by the grid itself.
	/// </summary>
	internal class ScopeGridItem
	{
		private Curve curve;

		public ScopeGridItem(Curve curve)
		{
			this.curve = curve;
			Trig = "";
			Tree = "";
			FX1 = FX2 = DFX = X1 = X2 = DX = Y1 = Y2 = DY = "";
		}

		public Curve Curve { get { return curve; } }

		public string Trig { get; set; }
		public string Tree { get; set; }

		public string Signal
		{
			get
			{
				qualelia.Client.Data.IChannelIdParser parser = curve.ChannelParser;
				return parser != null ? parser.GetDisplayName(curve.Id) : curve.Id;
			}
		}

		public bool SignalInvalid
		{
			get { return curve.ChannelInfo == null || !curve.ChannelInfo.Valid; }
		}

		public string FX1 { get; set; }
		public string FX2 { get; set; }
		public string DFX { get; set; }
		public string X1 { get; set; }
		public string X2 { get; set; }
		public string DX { get; set; }
		public string Y1 { get; set; }
		public string Y2 { get; set; }
		public string DY { get; set; }
	}
}
