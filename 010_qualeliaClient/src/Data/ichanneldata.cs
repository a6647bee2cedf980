using System;

namespace qualelia.Client.Data
{
    /// <summary>
    /// This interface can be used to read data from a channel.
    /// </summary>
    /// <remarks>
    /// It is is returned from the <see cref="IChannelData.Read(ref TimeRange)"/> function and allows to iterate over the data in the requested range.
    /// In addition, it allows to get the value at any timestamp using the <see cref="GotoX(long)"/> and the Current* members.
    /// </remarks>
    public interface IChannelDataIterator
    {
        /// <summary>
        /// The timestamps of this iterators are multiples of this <value>Timebase</value>.
        /// In Example when this function returns 1000000 the timestamps are 0, 1000000, 2000000, 3000000 ...
        /// </summary>
        int Timebase { get; }
        /// <summary>
        /// The position in time. Is multiple of Timebase. (<seealso cref="Timebase"/>)
        /// </summary>
        long CurrentX { get; }
        /// <summary>
        /// The data value of the channel at <value>CurrentX</value>
        /// </summary>
        float CurrentValue { get; }
        /// <summary>
        /// The data value of the channel at <value>CurrentX</value> for digital channels
        /// </summary>
        /// <value>true or false</value>
        bool CurrentBool { get; }
        /// <summary>
        /// Jumps to the given position. Sets the Iterator to the value for <value>x</value>.
        /// This needs to work only when the given <value>x</value> is multiple of Timebase. Timebase can be gotten using <see cref="Timebase"/>.
        /// <remarks>This represents the time in microseconds use <seealso cref="DateTime.Ticks"/> to convert to a DateTime or use <see cref="RtfPresenter.Primitives.RtfTimeConversion.RtfTimeToTicks(long)"/> to convert to Ticks.</remarks>
        /// </summary>
        /// <param name="x">Microseconds since the DateTime 'zero'. </param>
        void GotoX(long x);
        /// <summary>
        /// Jumps to the given position. Sets the Iterator to the value for <value>x</value> or the next valid number for <value>x</value>.
        /// </summary>
        /// <remarks>It is possible that Timebase is different after calling this function.</remarks>
        /// <param name="x">Microseconds since the DateTime 'zero'. </param>
        void NextX(long x);
        /// <summary>
        /// Increments the iterator to the next position. <seealso cref="Timebase"/> 
        /// </summary>
        void Next();
        /// <summary>
        /// Moves to the next stored data point rather than the next Timebase step.
        /// </summary>
        void NextPoint();
        /// <summary>
        /// True once the iterator has run past the end of the data it can read.
        /// </summary>
        bool IsEob();
    }
    /// <summary>
    /// Adds a 64-bit reading of the current value, for data a float cannot hold exactly.
    /// </summary>
    public interface IChannelDataIterator2 : IChannelDataIterator 
    {
        /// <summary>
        /// The value at CurrentX as a 64-bit integer.
        /// </summary>
        long CurrentInt64 { get; }
    }

    /// <summary>
    /// This interface can be used to read data from a channel.
    /// </summary>
    /// <remarks>
    /// This type of data can be obtained using the <see cref="IChannelInfo.Data"/> from a class instance of <see cref="IChannelInfo"/>.
    /// Use it to get the value at a specific time (snapshot) or to read data from a given region <see cref="Read(ref TimeRange)"/> using an iterator <see cref="IChannelDataIterator"/>
    /// </remarks>
    public interface IChannelData
    {
        /// <summary>
        /// Returns an iterator for the requested time range. In addition <paramref name="requestedRange"/> returns the available range.
        /// </summary>
        /// <param name="requestedRange">Requested range to be read. After the function has finished this is the data range which is really available.</param>
        /// <returns>An iterator of the data in the timerange</returns>
        IChannelDataIterator Read(ref TimeRange requestedRange);
        /// <summary>
        /// The timestamps of this channel are multiples of this <value>Timebase</value>.
        /// In Example when this function returns 1000000 the timestamps are 0, 1000000, 2000000, 3000000 ...
        /// </summary>
        int Timebase { get; }
        /// <summary>
        /// This is the range in which the is Data available and so readable.
        /// </summary>
        TimeRange AvailableTimeRange { get; }
        /// <summary>
        /// Returns the value at the exact time <paramref name="timestamp"/> (since the DateTime.Now 'zero').
        /// </summary>
        /// <remarks>If there is no value at this timestamp it returns a NaN</remarks>
        /// <remarks>For continuous data this is a linear interpolation.<remarks>
        /// <remarks>For discrete data this is the current value.<remarks>
        /// <param name="timestamp">Microseconds since the DateTime 'zero'. </param>
        float GetValue(long timestamp);
    }
    /// <summary>
    /// Adds a 64-bit value lookup alongside the float GetValue.
    /// </summary>
    public interface IChannelData2 : IChannelData 
    {
        /// <summary>
        /// The value at the given timestamp as a 64-bit integer.
        /// </summary>
        long GetInt64(long timestamp);
    }
}
