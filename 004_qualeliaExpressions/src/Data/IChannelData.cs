/*
 * Defines three contracts. A channel reports its id, spacing, type and available time and hands
 * out readers and writers. An inserter appends values at successive positions. An iterator seeks
 * and steps along X positions.
 */
using qualelia.Expressions;

namespace qualelia.Expressions.Data
{
	/// <summary>
	/// Summary description for IChannelData.
	/// </summary>
	public interface IChannelData
	{
		string Id
		{
			get;set;
		}
        
        int xBase
        {
            get;set;
        }

		bool Digital
		{
			get;
		}

        TimeRange AvailableTime
        {
            get;
        }

		IChannelDataIterator CreateIterator(TimeRange range);
		/// <summary>
		/// The constant channels here return null from this.
		/// </summary>
		IChannelDataInserter CreateInserter();
	}

	public interface IChannelDataInserter
	{
		int xBase
		{
			get;
		}
		long NextX
		{
			get;
		}
		void Add(double val);
		void Add(bool val);
	}


	public interface IChannelDataIterator
	{
		int xBase
		{
			get;
		}

		long CurrentX
		{
			get;
		}
		double CurrentDouble
		{
			get; 
		}
		bool CurrentBool
		{
			get;
		}

		void GotoX(long x);
		/// <summary>
		/// The buffer iterators here step one sample when x is the next position and seek
		/// otherwise.
		/// </summary>
		void NextX(long x);
		void Next();
		bool IsEob();

		DataType NativeDataType
		{
			get;
		}
	}
}
