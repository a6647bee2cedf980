/*
 * A list of evenly spaced points, starting at 0, that covers a length. For example, spacing 0.5
 * and length 2 give (int)(4)+1 = 5 points: 0 through 2.
 */
using System.Collections.Generic;

internal class UniformGrid
{
	public UniformGrid(float spacing, float length)
	{
		this.Spacing = spacing;
		int count = (int)((double)length / (double)spacing) + 1;
		this.Points = new List<float>(count);
		for (int i = 0; i < count; i++)
		{
			this.Points.Add((float)(Spacing * (double)i));
		}
		this.Length = length;
		this.Capacity = length;
	}

	public GridCursor CreateCursor(float origin)
	{
		return new GridCursor(this, origin);
	}

	public void Rescale(float factor)
	{
		// Rescale divides Spacing and Length by the factor, but Points and Capacity keep their
		// original values.
		this.Spacing = (float)(Spacing / (double)factor);
		this.Length = (float)(Length / (double)factor);
	}

	internal List<float> Points;

	internal float Spacing;

	internal float Length;

	internal float Capacity;
}
