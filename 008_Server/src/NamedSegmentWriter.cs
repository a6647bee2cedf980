/*
 * Keeps a character buffer split into named segments and sends the whole buffer as text after each
 * update. Under SyncRoot, WriteSegments fills each known segment with its value, padded with
 * spaces or cut to the segment length. It skips names that have no segment, then calls WriteText
 * with isLast false and time 0.
 */
using System;
using System.Collections.Generic;
using qualelia.IoConfiguration;
using qualelia.Utility;

internal partial class NamedSegmentWriter : IInterfaceController
{
	protected TechnostringReceiver Writer;
	protected bool Running;
	protected bool HasError;
	protected object SyncRoot;
	protected char[] Buffer;
	protected Dictionary<string, ArraySegment<char>> Segments;

	public NamedSegmentWriter(TechnostringReceiver writer, CTechnostringInterfaceConfig tsConfig)
	{
		Writer = writer;
		Running = false;
		SyncRoot = new object();
		Buffer = new char[0];
		InitializeSegments();
	}

	public virtual void SetActive(bool active)
	{
		Running = true;
		HasError = false;
	}

	public virtual void Start()
	{
		Running = false;
	}

	public virtual bool IsRunning()
	{
		return Running;
	}

	public virtual void Configure(CTechnostringInterfaceConfig theConnections)
	{
	}

	public virtual string Status
	{
		get { return Running ? "Running" : "Stopped"; }
	}

	public virtual bool Error
	{
		get { return HasError; }
	}

	public virtual bool UsesRawFrames
	{
		get { return false; }
	}

	public void WriteSegments(Pair<string, string>[] values)
	{
		using (new LockScope(SyncRoot))
		{
			foreach (Pair<string, string> entry in values)
			{
				ArraySegment<char> segment;
				if (!Segments.TryGetValue(entry.First, out segment))
					continue;

				string value = entry.Second;
				// A null or empty value blanks the segment. In a five-char segment, "AB" becomes
				// "AB" plus three spaces, and "ABCDEFG" becomes "ABCDE".
				int count = string.IsNullOrEmpty(value) ? 0 : Math.Min(value.Length, segment.Count);
				int position = 0;
				for (; position < count; position++)
					segment.Array[segment.Offset + position] = value[position];
				for (; position < segment.Count; position++)
					segment.Array[segment.Offset + position] = ' ';
			}
			// Only Buffer is sent, so a write shows up only for segments whose array is Buffer.
			Writer.WriteText(new string(Buffer), false, 0L);
		}
	}
}
