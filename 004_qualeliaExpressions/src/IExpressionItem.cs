using System.Windows.Forms;
using qualelia.Expressions.Data;

namespace qualelia.Expressions
{
	/// <summary>
	/// This interface is an abstract representation of an expression item. A expression item can be the root element, a function, a constant, or an analog/digital channel.
	/// </summary>
	public interface IExpressionItem
	{
		/// <summary>
		/// Calculate a range.
		/// </summary>
		/// <param name="range">The time range.</param>
		void CreateRange(TimeRange range, IChannelDataInserter inserter);
        
		/// <summary>
		/// Clears all caches.
		/// </summary>
		void Clear();

		bool Digital{get;}

		/// <summary>
		/// The timebase of this item.
		/// </summary>
		int xBase
		{
			get;
			set;
		}

		/// <summary>
		/// Returns true, if this expression is a constant; false otherwise.
		/// </summary>
		bool Constant
		{
			get;
		}

		bool Diagnose(TreeNodeCollection Nodes);

		bool Valid
		{
			get;
		}
	}
}
