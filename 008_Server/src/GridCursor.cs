/*
 * Reads a UniformGrid's points at any position measured from Origin. It interpolates linearly
 * between neighbouring points. Past the last point it extrapolates with the slope of the last two
 * points. Out-of-range indexes leave Value unchanged, but IsFinished still sees the index.
 */
using System;
using System.Runtime.InteropServices;

internal class GridCursor : CursorBase
{
	public GridCursor(UniformGrid grid, float origin)
	{
		this.Grid = grid;
		this.Origin = origin;
		this.Value = 0f;
	}

	public virtual void Start(float position)
	{
		this.Seek(position);
	}

	public virtual void Seek(float position)
	{
		// Positions are made relative to the grid origin before the index is computed.
		position = (float)((double)position - Origin);
		UniformGrid grid = this.Grid;
		float spacing = grid.Spacing;
		System.Collections.Generic.List<float> points = grid.Points;
		// The cast truncates: with spacing 1 and position 1.5 the index is 1.
		this.Index = (int)((double)position / (double)spacing);
		int index = this.Index;
		if (index >= 0 && index < points.Count)
		{
			float gridPosition = (float)(index * (double)spacing);
			if ((double)gridPosition == (double)position)
			{
				this.Value = points[index];
			}
			else
			{
				int current = this.Index;
				if (current < points.Count - 1)
				{
					float lower = points[current];
					float upper = points[this.Index + 1];
					// For example, with points [0,1,2], spacing 1 and position 1.5, the result is
					// 1 + (2-1) * 0.5 = 1.5.
					this.Value = (float)(((double)upper - (double)lower) * ((double)position - (double)gridPosition) / (double)spacing + (double)lower);
				}
				else if (current > 0)
				{
					float lower = points[current - 1];
					float upper = points[this.Index];
					// Beyond the last point, the slope between the last two points is continued.
					this.Value = (float)(((double)position - (double)(float)((double)gridPosition - (double)spacing)) * ((double)upper - (double)lower) / (double)spacing + (double)lower);
				}
				else
				{
					// A single-point grid gives a constant value.
					this.Value = points[current];
				}
			}
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool IsFinished()
	{
		int result;
		// The cursor is finished once the index reaches the point count.
		if (this.Index < this.Grid.Points.Count)
		{
			result = 0;
		}
		else
		{
			result = 1;
		}
		return (byte)result != 0;
	}

	public virtual float CurrentSample
	{
		get
		{
			return this.Value;
		}
	}

	public virtual float Length
	{
		get
		{
			return this.Grid.Length;
		}
	}

	public virtual float TotalLength
	{
		get
		{
			return this.Grid.Capacity;
		}
	}

	protected UniformGrid Grid;

	protected float Value;

	protected int Index;

	protected float Origin;
}
