// The rest of DatFileReaderProxy (IPdaDatFileReader): reading a signal and the time range, run on the reader's thread.
using System;

internal partial class DatFileReaderProxy
{
	/// <summary>
	/// Queues the call and sets the signal, then blocks up to 60 seconds for it to complete. A
	/// timeout, or an error stored on the request, is thrown here on the caller's thread.
	/// </summary>
	private CallRequest Call(string methodName, object[] arguments)
	{
		CallRequest request = new CallRequest(methodName, arguments);
		lock (pendingCalls)
			pendingCalls.Enqueue(request);
		signal.Set();
		if (!request.completed.WaitOne(60000, true))
			throw new TimeoutException(methodName + " did not complete in time.");
		if (request.error != null)
			throw request.error;
		return request;
	}

	public virtual float[] ReadSignal(string id, out long timebase, out long xOffset)
	{
		CallRequest request = Call("ReadSignal", new object[] { id, 0L, 0L });
		// The out values come back through the argument array, so slots 1 and 2 now hold what the
		// reader wrote over the initial zeros.
		timebase = (long)request.arguments[1];
		xOffset = (long)request.arguments[2];
		return request.result as float[];
	}

	public virtual qualelia.TimeRange GetTimeRange()
	{
		return (qualelia.TimeRange)Call("GetTimeRange", new object[0]).result;
	}
}
