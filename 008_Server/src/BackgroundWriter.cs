using System;
using System.Collections;
using System.Threading;

internal partial class BackgroundWriter : IDisposable
{
	/// <summary>
	/// Used only on the disposing path, so the worker is joined and both files are closed.
	/// </summary>
	private void ReleaseAll()
	{
		this.Release(true);
	}

	private void MarkStopping()
	{
		this.Stopping = true;
	}

	/// <summary>
	/// The queued item is followed by a signal that wakes the worker thread.
	/// </summary>
	public void Enqueue(CutAction action)
	{
		this.PendingItems.Enqueue(action);
		this.WorkSignal.Set();
	}

	protected void Release(bool disposing)
	{
		// Set before signalling so that the woken worker sees it and exits its loop.
		this.Stopping = true;
		if (disposing)
		{
			this.WorkSignal.Set();
			// The join waits for the worker to finish before the files it writes to are closed.
			// All three flags are false, so neither file runs the registry.
			this.WorkerThread.Join();
			this.OutputFile.CloseFile(false, false, false);
			ArchiveFile secondaryFile = this.SecondaryOutputFile;
			if (secondaryFile != null)
			{
				secondaryFile.CloseFile(false, false, false);
			}
		}
	}

	protected virtual void DisposeCore(bool disposing)
	{
		if (disposing)
		{
			this.ReleaseAll();
			return;
		}
		// On the finalizer path only the flag is set and no other objects are touched.
		this.MarkStopping();
	}

	public void Dispose()
	{
		this.DisposeCore(true);
		GC.SuppressFinalize(this);
	}

	protected QdrLevel Archive;

	protected ArchiveFile OutputFile;

	protected ArchiveFile SecondaryOutputFile;

	protected Queue PendingItems;

	protected AutoResetEvent WorkSignal;

	protected Thread WorkerThread;

	protected bool Stopping;
}
