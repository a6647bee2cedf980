// The iterators of the native IO map that IteratorRefresher keeps current (written from its calls).
// The IO map itself belongs to the kernel driver, a device that is not here: an iterator holds only
// its completion state.

/// <summary>An iterator over the cyclic values of the IO map.</summary>
internal class IoIterator
{
	private bool complete;

	public bool IsComplete
	{
		get { return complete; }
	}

	/// <summary>Marks the iterator as read to its end.</summary>
	public void Complete()
	{
		complete = true;
	}

	/// <summary>Re-reads the IO map's write position (no driver here: nothing new arrives).</summary>
	public void Refresh()
	{
	}

	/// <summary>Takes the values written since the last update.</summary>
	public void Update()
	{
	}

	public void Close()
	{
		complete = true;
	}
}

/// <summary>An iterator over the event entries of the IO map.</summary>
internal class IoEventIterator
{
	private bool complete;

	public bool IsComplete
	{
		get { return complete; }
	}

	public void Complete()
	{
		complete = true;
	}

	public void Update()
	{
	}

	public void Close()
	{
		complete = true;
	}
}
