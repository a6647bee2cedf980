/*
 * Holds the state shared by the stored-sample buffers: id, spacing xBase, start offset and the
 * write index nextIndex. Initialize resets the offset to the range start and the index to 0. Every
 * position is computed as offset plus index times xBase.
 */
using System;

namespace qualelia.Expressions.Data
{
	/// <summary>
	/// Summary description for DataBuffer.
	/// </summary>
	public abstract class DataBuffer: IChannelData
	{
		protected string id;
		protected int _xBase;
		protected long xOffset;
		protected int nextIndex;
		protected IExpressionItem exprItem;

		public abstract bool Digital
		{
			get;
		}

		public abstract IChannelDataIterator CreateIterator(TimeRange range);

		public abstract IChannelDataInserter CreateInserter();

		public DataBuffer(string id,int xBase)
		{
			this.id=id;
			_xBase=xBase;
			xOffset=0;
			nextIndex=0;
			exprItem=null;
		}

		public virtual void Initialize(TimeRange range)
		{
			xOffset=range.Begin;
			nextIndex=0;
		}

		/// <returns>The last X position.</returns>
		public long LastX
		{
			// This is the position just after the last added sample: offset 0, xBase 5 and four
			// samples give 20.
			get{return xOffset+(long)nextIndex*_xBase;}
		}

		public IExpressionItem ExprItem
		{
			get{ return exprItem; }
			set{ exprItem=value;}
		}

		#region IChannelData Members

		public string Id
		{
			get	{ return id; }
			set	{id=value;}
		}

		public int xBase
		{
			get{ return _xBase; }
			set	{_xBase=value;	}
		}

        public TimeRange AvailableTime
        {
            // This spans from the offset for nextIndex × xBase ticks, so only added samples count.
            // Right after Initialize the span is zero.
            get { return new TimeRange(this.xOffset, TimeSpan.FromTicks((long)nextIndex * _xBase)); }
        }

		#endregion
	}
}
