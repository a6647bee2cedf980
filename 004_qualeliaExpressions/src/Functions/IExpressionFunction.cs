using System.Collections;

using qualelia.Expressions.Data;

namespace qualelia.Expressions.Functions
{
	/// <summary>
	/// Represents a function for an expression item.
	/// </summary>
	public interface IExpressionFunction
	{
		/// <summary>
		/// returns the name of the item that is created by this factory.
		/// </summary>
		string Name{get;}

		/// <summary>
		/// Evaluated the function with the given values.
		/// </summary>
		/// <param name="timeRange">The time range to calculate.</param>
		/// <param name="inserter">The inserter, where to put the newly calcuted result.</param>
		/// <param name="arguments">The list of arguments for the calculation.</param>
		bool Evaluate(TimeRange timeRange, IChannelDataInserter inserter, IChannelDataIterator[] arguments);
		void Reset();


	    int GetXBase(ArrayList arguments);


		bool IsDigital(ArrayList arguments);
	}
}
