/*
 * Ties a curve to one data channel and keeps its sample history. The channel is looked up by Id
 * with the host data provider's AddReferences and released with RemoveReferences when it is
 * replaced. Each change of channel empties the buffer and resets prevEnd. AdvanceTime appends
 * samples that arrived since the last call, and UpdateVisualData copies the buffer into
 * drawBuffer, so IsDrawable and DrawBuffer see only the last snapshot.
 */
using System.Drawing.Drawing2D;

using qualelia.View.Utility;
using qualelia.Client.Data;
using qualelia.Client;

namespace qualelia.View.selleTro
{
	/// <summary>
	/// These are the base members of curves.
	/// </summary>
	internal class CurveBase
	{
		protected AvCManager			manager;			// not null
		protected string				id;					// not null
		protected IChannelInfo	channelInfo;		// "null"

		protected SampleBuffer			buffer;				// not null
		protected SampleBuffer			drawBuffer;			// "null"

		// private helper variables -----------
		private long prevEnd = -1L;

		public CurveBase(AvCManager manager, string id, bool createChannel)
		{
			this.id			= id;
			this.manager	= manager;

			buffer			= new SampleBuffer(Curve.MIN_SAMPLES);

			if(createChannel)
				UpdateChannelInfo();
		}


		public virtual string Id
		{
			get
			{ return id; } 
			set
			{ 
				id = value;
			}
		}
		public IChannelInfo ChannelInfo
		{
            get { return channelInfo; }
			set
			{
				// Every assignment, even of the same channel, drops the stored samples and makes
				// the next AdvanceTime read from time 0.
				prevEnd = -1L; buffer.Clear();
				if(value != null)
				{
					Id= value.Id;
                    if(channelInfo != null && channelInfo != value && manager.Host.DataProvider != null)
					{
                        manager.Host.DataProvider.RemoveReferences(new string[]{ channelInfo.Id });
					}
					channelInfo = value;
				}
				else
				{
					Id = "";
					UpdateChannelInfo();
				}
			}
		}
		/// <summary>
		/// Keeps channelInfo in step with Id. An unchanged channel returns early, and a stale one
		/// is released and the buffer reset. If the provider is missing or returns nothing,
		/// channelInfo stays null and IsActive is false.
		/// </summary>
		public void UpdateChannelInfo()
		{
			IDataProvider dataProvider = manager.Host.DataProvider;

			if(channelInfo != null)
			{
				// ChannelInfo is valid
				if(Id == channelInfo.Id)
					// nothing to do
					return;
                if(dataProvider != null)
				    // discard the channel info
                    dataProvider.RemoveReferences(new string[]{ channelInfo.Id });
                channelInfo = null; prevEnd = -1L; buffer.Clear();
			}
			
			// channel info not valid, create it
			// get info about this channel from the data manager
            IChannelInfo[] result = null;
            if(dataProvider != null)
                result = dataProvider.AddReferences(new string[]{ Id });
			if(result != null && result.Length > 0)
			{
                channelInfo	= result[0];
			}
		}
		public bool IsActive
		{
            get { return channelInfo != null && channelInfo.Valid && channelInfo.Data != null; }
		}
		public bool IsDrawable
		{
			get
			{ return IsActive && drawBuffer != null && drawBuffer.Count > 0; }
		}
		public float MinValue
		{ get { return buffer.Min; } }
		public float MaxValue
		{ get { return buffer.Max; } }
		public int DrawTimeRefOffset
		{
			get
			{ return IsDrawable ? drawBuffer.TimeRefOffset : -1; }
		}
		public SampleBuffer DrawBuffer
		{
			get { return drawBuffer; }
		}

		public long MemoryLength
		{
			set
			{
				// Capacity is the memory length divided by the channel timebase, rounded up. For
				// example, 1050 with timebase 100 gives 10 + 1 = 11 samples, while 1000 gives 10.
				if(IsActive)
					buffer.Capacity = (int)(value / channelInfo.Data.Timebase) +
						(value % channelInfo.Data.Timebase == 0 ? 0 : 1);
			}
		}
		// advances the buffer to the given time reference
		public void AdvanceTime(long timeRef)
		{
            if (IsActive)
            {
                TimeRange range;
                if (prevEnd < 0)
                    range = new TimeRange(0, timeRef);
                else
                    range = new TimeRange(prevEnd, timeRef);

                IChannelDataIterator iter = channelInfo.Data.Read(ref range);

                if (iter != null)
                {
                    buffer.StartAdvancing(timeRef);

                    // A gap under 1000000 between the last end and the new data is bridged by
                    // repeating the newest stored value once per timebase step. For example,
                    // prevEnd 1000, CurrentX 1300 and timebase 100 add three copies. A larger gap
                    // empties the buffer instead.
                    if (prevEnd != -1 && iter.CurrentX != prevEnd && iter.CurrentX - prevEnd < 1000000)
                    {
                        //fill up with using last value
                        long m = prevEnd;
                        while (m < iter.CurrentX)
                        {
                            buffer.Add(buffer[0]);
                            m += channelInfo.Data.Timebase;
                        }

                    }
                    else if (prevEnd != -1 && iter.CurrentX != prevEnd)
                    {
                        prevEnd = -1;
                        buffer.Clear();
                    }

                    // add the ChannelData from the iterator
                    for (; !iter.IsEob(); iter.Next())
                        buffer.Add(iter.CurrentValue);

                    // StopAdvancing rescans for min and max when values overwritten during this
                    // read carried the old extreme away.
                    buffer.StopAdvancing();
                    prevEnd = iter.CurrentX;
                    // prevEnd makes the next read start where this one stopped. Example: timeRef
                    // 5000, CurrentX 4900 and timebase 100 give an offset of 200.
                    buffer.TimeRefOffset = (int)(timeRef - iter.CurrentX + iter.Timebase);
                }
            }
		}
		public void UpdateVisualData()
		{
			// Clone copies the arrays, so later AdvanceTime calls don't change what is drawn until
			// this runs again.
			drawBuffer = buffer.Clone();
		}
	}
}
