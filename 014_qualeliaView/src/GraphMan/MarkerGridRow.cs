/*
 * Holds one channel's row in a marker grid: two Y values with their texts and a delta text, all
 * starting as "-", plus name, unit and comment taken from the channel.
 */
namespace qualelia.View.GraphMan
{
	internal class MarkerGridRow
	{
		ChannelRef channel;
		
		public string[] YStr;
		public float[] Y;
		public string DeltaY;

		public MarkerGridRow(ChannelRef channel)
		{
			this.channel = channel;
			YStr = new string[2] { "-", "-" };
			Y = new float[2];
			DeltaY = "-";
		}
		
		public ChannelRef Channel
		{
			get { return channel; }
		}
		public string Name
		{
			get { return channel.Name; }
		}
		public string Unit
		{
			get { return channel.Unit; }
		}
		public string Comment
		{
			get { return channel.GetComment(); }
		}
	}
}
