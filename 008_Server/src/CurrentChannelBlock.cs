/*
 * Passes through the iterator's current value from both Update and Evaluate, keeping no state of
 * its own.
 */
using qualelia.Expressions;
using qualelia.Expressions.Data;

internal class CurrentChannelBlock : ICalculationBlock
{
	public CurrentChannelBlock(IChannelIterator iterator)
	{
		this.align = iterator;
	}

	public virtual double Update()
	{
		return this.align.CurrentDouble;
	}

	public virtual double Evaluate()
	{
		return this.align.CurrentDouble;
	}

	private IChannelIterator align;
}
