/*
 * Exposes a data file reader to remoting clients while running all reader calls on one STA
 * background thread. Each public method queues a CallRequest with the method name and arguments,
 * wakes the worker through signal, and blocks on the request's own event with a timeout. The
 * worker invokes the named method on a CDatFileReader it created itself, then stores the result or
 * the base exception and signals the caller, who rethrows any error. Dispose stops the worker and
 * unregisters the lease sponsor.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Lifetime;
using System.Threading;

using qualelia.IoConfiguration;

internal partial class DatFileReaderProxy : MarshalByRefObject, qualelia.IPdaDatFileReader, IDisposable
{
	protected ISponsor sponsor;
	protected Thread workerThread;
	/// <summary>
	/// Auto-reset, so a Set that arrives while the worker is still draining is not lost: the next
	/// WaitOne returns at once and the queue is checked again.
	/// </summary>
	protected AutoResetEvent signal;
	protected bool stopRequested;
	protected Queue<CallRequest> pendingCalls;

	public DatFileReaderProxy(PdaServer2 server)
	{
		sponsor = new ServerSponsor(server);
		stopRequested = false;
		signal = new AutoResetEvent(false);
		pendingCalls = new Queue<CallRequest>();
		Thread thread = new Thread(new ThreadStart(WorkerLoop));
		workerThread = thread;
		thread.SetApartmentState(ApartmentState.STA);
		workerThread.IsBackground = true;
		workerThread.Start();
	}

	private void OnDispose()
	{
		ShutdownWorker(true);
	}

	private void OnFinalize()
	{
		ShutdownWorker(false);
	}

	public override object InitializeLifetimeService()
	{
		// Lease times can only be set while the lease is Initial. They give 60 s to start, at
		// least 30 s left after each call, and 10 s for the sponsor to answer.
		ILease lease = (ILease)base.InitializeLifetimeService();
		if (lease.CurrentState == LeaseState.Initial)
		{
			lease.InitialLeaseTime = TimeSpan.FromSeconds(60);
			lease.RenewOnCallTime = TimeSpan.FromSeconds(30);
			lease.SponsorshipTimeout = TimeSpan.FromSeconds(10);
			lease.Register(sponsor);
		}
		return lease;
	}

	public virtual void Open(string fileName, string user, string password)
	{
		CallRequest request = new CallRequest("Open", new object[] { fileName, user, password });
		lock (pendingCalls)
			pendingCalls.Enqueue(request);
		signal.Set();
		// On timeout the request stays queued, and the worker may still run it later with nobody
		// reading the outcome.
		if (!request.completed.WaitOne(15000, true))
			throw new TimeoutException("Open did not complete in time.");
		if (request.error != null)
			throw request.error;
	}

	public virtual CIoConfig OpenAndReadHeader(string fileName, string user, string password)
	{
		CallRequest request = new CallRequest("OpenAndReadHeader", new object[] { fileName, user, password });
		lock (pendingCalls)
			pendingCalls.Enqueue(request);
		signal.Set();
		if (!request.completed.WaitOne(15000, true))
			throw new TimeoutException("OpenAndReadHeader did not complete in time.");
		if (request.error != null)
			throw request.error;
		return request.result as CIoConfig;
	}

	public virtual void Close()
	{
		CallRequest request = new CallRequest("Close", new object[0]);
		lock (pendingCalls)
			pendingCalls.Enqueue(request);
		signal.Set();
		if (!request.completed.WaitOne(10000, true))
			throw new TimeoutException("Close did not complete in time.");
		if (request.error != null)
			throw request.error;
	}

	public virtual CIoConfig GetConfig()
	{
		CallRequest request = new CallRequest("GetConfig", new object[0]);
		lock (pendingCalls)
			pendingCalls.Enqueue(request);
		signal.Set();
		if (!request.completed.WaitOne(10000, true))
			throw new TimeoutException("GetConfig did not complete in time.");
		if (request.error != null)
			throw request.error;
		return request.result as CIoConfig;
	}

	protected void ShutdownWorker(bool disposing)
	{
		// The finalizer path passes false and does nothing here.
		if (disposing)
		{
			if (workerThread != null)
			{
				stopRequested = true;
				signal.Set();
				workerThread.Join();
				workerThread = null;
			}

			ILease lease = GetLifetimeService() as ILease;
			if (lease != null)
				lease.Unregister(sponsor);
		}
	}

	protected void WorkerLoop()
	{
		qualelia.DatFile.CDatFileReader reader = new qualelia.DatFile.CDatFileReader();
		Type readerType = reader.GetType();
		while (!stopRequested)
		{
			while (true)
			{
				CallRequest request;
				lock (pendingCalls)
				{
					if (pendingCalls.Count == 0)
						break;
					request = pendingCalls.Dequeue();
				}
				try
				{
					// The method is looked up by name on the runtime type. An unknown name gives
					// null, and the exception from invoking it is stored like any other.
					MethodInfo method = readerType.GetMethod(request.methodName);
					request.result = method.Invoke(reader, request.arguments);
				}
				catch (Exception ex)
				{
					// Unwraps the TargetInvocationException from Invoke so the caller sees the
					// reader's own exception.
					request.error = ex.GetBaseException();
				}
				request.completed.Set();
			}
			signal.WaitOne();
		}
		// Runs on the worker thread once stopRequested is seen, so the reader is closed on the
		// thread where it was created.
		reader.Close();
	}

	protected virtual void Dispose11(bool disposing)
	{
		if (disposing)
			OnDispose();
		else
			OnFinalize();
	}

	public void Dispose()
	{
		Dispose11(true);
		GC.SuppressFinalize(this);
	}

	protected class CallRequest
	{
		public string methodName;
		public object[] arguments;
		public object result;
		public Exception error;
		public AutoResetEvent completed;

		public CallRequest(string methodName, object[] arguments)
		{
			this.methodName = methodName;
			this.arguments = arguments;
			this.completed = new AutoResetEvent(false);
		}
	}
}
