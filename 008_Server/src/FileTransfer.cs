/*
 * Streams files between this side and remote callers in portions. InstallerStream is pulled by a
 * caller through GetNextPortion and reads its file in 65500-byte blocks. FileUpload does the
 * opposite: on a background thread it pulls portions from a remote IFileDownload and writes them
 * to a local file until the announced size is reached or the source ends.
 */
using System;
using System.IO;
using System.Threading;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.CompilerServices;
using qualelia;
using qualelia.Logging;


//objects to represent upload and download object sent over .NET.
//download portions to client
internal class InstallerStream : MarshalByRefObject, IFileDownload, IDisposable
{	
	public InstallerStream(FileStream destination)
	{
		sourceStream = destination;
		// A single buffer is reused for every portion.
		data = new byte[_blocksize];
	}	

	#region internals
	void CloseSource()
	{
		//close source
		if (sourceStream != null)
			sourceStream.Close();

		sourceStream = null;

	}

	static int _blocksize = 65500;
	#endregion

	#region members
	FileStream sourceStream;
	byte[] data;
	#endregion

	#region IFileDownload Members

	public virtual byte[] GetNextPortion()
	{
		if(sourceStream == null)
			return null;

		// A full block returns the buffer itself, which the next call overwrites. A shorter read
		// marks the end: exactly len bytes are copied, and the stream is closed. Example: a
		// 70000-byte file yields 65500 bytes, then 4500 bytes, then null. A file of exactly 65500
		// bytes yields a full block and then an empty array.
		int len = sourceStream.Read(data, 0, _blocksize);

		if(len < _blocksize)
		{
			byte[] retData = new byte[len];
			if(len > 0)
				Buffer.BlockCopy(data, 0, retData, 0, len);
			Cancel();
			return retData;
		}
		else
			return data;
 	}

	public virtual void Cancel()
	{
		if (sourceStream != null)
			sourceStream.Close();
		sourceStream = null;
		GC.SuppressFinalize(this);
	}

	#endregion

	#region IDisposable Members

	protected virtual void Dispose16( bool disposing ) 
	{
		if( disposing ) {
			CloseSource();
		}
	}

	public void Dispose() 
	{
		Dispose16(true);
		GC.SuppressFinalize(this);
	}

	#endregion
}

internal class FileUpload
{
	public FileUpload(FileStream destination, long filesize, IFileDownload objectToDownloadFrom)
	{
		//configure source
		this.destination = destination;
		this.filesize = filesize;
		myDownloader = objectToDownloadFrom;

		//receive the data on a background thread
		Thread downloadThread = new Thread(new ThreadStart(ReceiveData));
		// A background thread does not keep the process alive, and the constructor returns at
		// once.
		downloadThread.ApartmentState = ApartmentState.MTA;
		downloadThread.IsBackground = true;
		downloadThread.Start();

	}
	#region internals
		
	void ReceiveData()
	{
		try
		{
			byte[] data;
			try
			{
			// Bytes are counted against filesize; a null or empty portion also ends the transfer
			// early.
			for(long i = 0; i < filesize; )
			{
				//poll for data portion
				data = myDownloader.GetNextPortion();
                if (data == null)
                    break;
                int size = data.Length;
				if(size == 0) //last received portion
                    break;
				destination.Write(data, 0, size);
				i += data.Length;
			}
            }
            catch (Exception ex)
            {
                qualeliaLogger.DebugFormat("Error receiving file from client : {0}", ex.Message);
                // A source that implements IFileDownload2 is told the error message, and failures
                // of that call are ignored.
                IFileDownload2 fu2 = myDownloader as IFileDownload2;
                if (fu2 != null)
                {
                    try
                    {
                        fu2.ErrorOccurred(ex.Message);
                    }
                    catch (Exception) { }
                }
            }
		}
		finally
		{
		//close source
		if (destination != null)
			destination.Close();
		}
	}

	#endregion

	#region members
	FileStream destination;
	long filesize;
	IFileDownload myDownloader;

	#endregion

}
