/*
 * Keeps a running mean of the last N floats in a ring buffer.
 */
using System;

internal class MovingAverage
{
	private float[] values;

	private int index;

	private int count;

	private double sum;

	public MovingAverage(int window_size)
	{
		if (window_size <= 0)
		{
			throw new ArgumentException("WindowSize must be larger than 0.");
		}
		this.values = new float[window_size];
		this.index = 0;
		this.count = 0;
		this.sum = 0;
	}

	/// <summary>
	/// Subtracts the value in the slot about to be overwritten, which is zero until the window
	/// fills. The divisor is capped at the window size. With window 3, adding 3, 6, 9 and 12
	/// returns 3, 4.5, 6 and 9.
	/// </summary>
	public float Add(float next)
	{
		float[] valueArray;
		this.sum -= this.values[this.index];
		double previousSum = this.sum;
		valueArray = this.values;
		this.sum = previousSum + (double)next;
		this.values[this.index] = next;
		int newCount = Math.Min(this.count + 1, valueArray.Length);
		this.count = newCount;
		int nextIndex = this.index + 1;
		this.index = nextIndex;
		if (nextIndex >= this.values.Length)
		{
			this.index = 0;
		}
		return (float)(this.sum / newCount);
	}

	/// <summary>
	/// Zeroing the array is required, because Add subtracts the old slot value.
	/// </summary>
	public void Reset()
	{
		this.sum = 0;
		this.count = 0;
		this.index = 0;
		float[] numArray = this.values;
		Array.Clear(numArray, 0, numArray.Length);
	}
}
