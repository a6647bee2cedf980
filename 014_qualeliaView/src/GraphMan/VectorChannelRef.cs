/*
 * Wraps a channel whose values are spread over several sub-channels. Each dimension's data comes
 * from the live sub-channel, or from a per-sub-channel clone once SetRealTime sees a base
 * snapshot. GetMinMax scans every dimension to find the value range. Drops are forwarded to the
 * owning graph or, when the channel is unattached, passed to the base only if the manager's
 * PlrMode is set.
 */
using System;
using System.Drawing;
using qualelia.Client.View;
using qualelia.Client.Data;

namespace qualelia.View.GraphMan
{
	public class VectorChannelRef : ChannelRef
	{
		/// <summary>
		/// Clones of each sub-channel's data, all created together by SetRealTime. While this is
		/// null, GetData reads the live sub-channels.
		/// </summary>
		protected IChannelData[] clonedSubChannels;

		internal VectorChannelRef(string id, IChannelInfo info, IViewHost viewHost)
			: base(id, info, viewHost)
		{ }

		public override bool IsVector
		{
			get { return true; }
		}

		/// <summary>
		/// Returns at least 1, even with no info or no sub-channels. In that case GetData returns
		/// null for dimension 0.
		/// </summary>
		public int GetDimension()
		{
			if (channelInfo != null)
				return Math.Max(1, ((IVectorChannelInfo)channelInfo).SubChannels.Length);
			else
				return 1;
		}

		public override bool GetValueIsSupported
		{
			get { return false; }
		}

		public override string GetLegendText(float value, bool bShowValue)
		{
			if (Unit != String.Empty)
				return Name + " (" + Unit + ")";
			else
				return Name;
		}

		public IChannelData GetData(int dimension)
		{
			if (channelInfo == null)
				return null;
			IVectorChannelInfo vectorInfo = (IVectorChannelInfo)channelInfo;
			if (dimension >= vectorInfo.SubChannels.Length)
				return null;
			if (clonedSubChannels == null)
				return vectorInfo.SubChannels[dimension].Data;
			else
				return clonedSubChannels[dimension];
		}

		public override void SetRealTime(bool bRealtime)
		{
			// The base call runs first because the check below reads clonedData, which the base
			// may change. An existing clone array is kept, not rebuilt.
			base.SetRealTime(bRealtime);
			if (clonedData == null)
				clonedSubChannels = null;
			else
			{
				if (clonedSubChannels == null)
				{
					IVectorChannelInfo vectorInfo = (IVectorChannelInfo)channelInfo;
					clonedSubChannels = new IChannelData[vectorInfo.SubChannels.Length];
					for (int i = 0; i < clonedSubChannels.Length; i++)
						clonedSubChannels[i] = vectorInfo.SubChannels[i].CloneData();
				}
			}
		}

		public override PointF GetMinMax(TimeRange range, bool bAddMargin, out bool dataAv)
		{
			// Starts inverted so the first non-NaN value sets both ends. If X is still
			// float.MaxValue afterwards, no value was found, and the range falls back to the
			// scaled channel's limits, else to 0 to 100.
			PointF minMax = new PointF(float.MaxValue, float.MinValue);
			if (channelInfo != null)
			{
				int nDimension = GetDimension();
				for (int d = 0; d < nDimension; d++)
				{
					IChannelData cData = GetData(d);
					if (cData != null)
					{
						TimeRange curRange = range;
						IChannelDataIterator iter = cData.Read(ref curRange);
						if (!curRange.IsEmpty)
						{
							while (!iter.IsEob())
							{
								if (!float.IsNaN(iter.CurrentValue))
								{
									if (iter.CurrentValue < minMax.X)
										minMax.X = iter.CurrentValue;
									if (iter.CurrentValue > minMax.Y)
										minMax.Y = iter.CurrentValue;
								}
								iter.NextPoint();
							}
						}
					}
				}
			}
			if (minMax.X == float.MaxValue)
			{
				if (channelInfo != null)
				{
					IScaledChannel sChannel = channelInfo.Channel as IScaledChannel;
					if (sChannel != null)
						minMax = new PointF((float)sChannel.Min, (float)sChannel.Max);
				}
				if (minMax.X == float.MaxValue)
					minMax = new PointF(0, 100);
				dataAv = false;
			}
			else
				dataAv = true;
			if (bAddMargin)
			{
				// Adds one percent of the span on each side, for example 10 to 110 becomes 9 to
				// 111. Spans whose margin reaches 1E+17 are left unchanged.
				double dMargin = (minMax.Y - minMax.X) / 100.0f;
				if (dMargin < 1E+17)
				{
					minMax.X -= (float)dMargin;
					minMax.Y += (float)dMargin;
				}
			}
			return minMax;
		}

		protected override void OnInternalDrop(object dropOver, int position, Point dropPoint)
		{
			if (yAxis != null)
				yAxis.graph.OnDrop(dropOver, position, dropPoint);
			else
			{
				if (dropOver is Graph)
					dropOver = ((Graph)dropOver).manager;
				else if (dropOver is YAxis)
					dropOver = ((YAxis)dropOver).manager;
				else if (dropOver is ChannelRef)
					dropOver = ((ChannelRef)dropOver).yAxis.manager;
				if (((GraphManager)dropOver).PlrMode)
					base.OnInternalDrop(dropOver, position, dropPoint);
			}
		}
	}
}
