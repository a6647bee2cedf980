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

	public float Add(float next)
	{
		float[] numArray;
		this.sum -= (double)this.values[this.index];
		double num = this.sum;
		numArray = this.values;
		this.sum = num + (double)next;
		this.values[this.index] = next;
		int num1 = Math.Min(this.count + 1, numArray.Length);
		this.count = num1;
		int num2 = this.index + 1;
		this.index = num2;
		if (num2 >= this.values.Length)
		{
			this.index = 0;
		}
		return (float)(this.sum / (double)num1);
	}

	public void Reset()
	{
		this.sum = 0;
		this.count = 0;
		this.index = 0;
		float[] numArray = this.values;
		Array.Clear(numArray, 0, numArray.Length);
	}
}
