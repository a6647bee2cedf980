namespace qualelia.View.GraphMan
{
	/// <summary>
	/// Frequently used cursors.
	/// </summary>
	public enum qualeliaCursors
	{
		DragAnalog,				// Row dragging in plotpart
		DragDigital,			// Digital row dragging
		DragScale,			// Dragging rows together to scale
		DragYAxis,
		Scale,				// Normal scaling on a row.
		DragTrigger,		// trigger dragging
		DragCopy,			// display copy
		MarkerX1,			// first set marker
		MarkerX2			// second set marker
	}

}
