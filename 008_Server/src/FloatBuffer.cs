/*
 * Collects up to 1000 floats in a fixed buffer. TryAdd returns false when the buffer is full
 * instead of growing it. ToArray returns null when the buffer is empty, or else a copy of the
 * filled values. Clear only resets the count.
 */
using System;
using System.Runtime.InteropServices;

internal class FloatBuffer
{
	public FloatBuffer()
	{
		this.Position = 0;
		this.Values = new float[1000];
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool TryAdd(float value)
	{
		float[] values = this.Values;
		int index = this.Position;
		if (index >= values.Length)
		{
			return false;
		}
		values[index] = value;
		this.Position = index + 1;
		return true;
	}

	public float[] ToArray()
	{
		int count = this.Position;
		if (count == 0)
		{
			return null;
		}
		float[] array = new float[count];
		Array.Copy(this.Values, array, array.Length);
		return array;
	}

	public void Clear()
	{
		this.Position = 0;
	}

	protected float[] Values;

	protected int Position;
}
