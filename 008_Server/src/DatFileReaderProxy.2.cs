// The rest of DatFileReaderProxy (IPdaDatFileReader): reading a signal and the time range, run on the reader's thread.
using System;

internal partial class DatFileReaderProxy
{
	private CallRequest Call(string methodName, object[] arguments)
	{
		CallRequest request = new CallRequest(methodName, arguments);
		pendingCalls.Enqueue(request);
		signal.Set();
		request.completed.WaitOne(60000, true);
		if (request.error != null)
			throw request.error;
		return request;
	}

	public virtual float[] ReadSignal(string id, out long timebase, out long xOffset)
	{
		CallRequest request = Call("ReadSignal", new object[] { id, 0L, 0L });
		timebase = (long)request.arguments[1];
		xOffset = (long)request.arguments[2];
		return request.result as float[];
	}

	public virtual qualelia.TimeRange GetTimeRange()
	{
		return (qualelia.TimeRange)Call("GetTimeRange", new object[0]).result;
	}
}
