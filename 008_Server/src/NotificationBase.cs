/*
 * Event sink base holding a receiver and a length for derived classes.
 */
using System;

internal partial class NotificationBase : IEventSink
{
	protected TechnostringReceiver Buffer;

	protected int Length;
}
