/*
 * Manages one output archive file. Channel headers write linked binary records through the shared
 * Writer. CloseFile moves to the end of the stream, appends the text header, flushes and closes
 * the file, and can then pass the file name to the registry. AppendHeaderLine builds up the
 * key:value header lines beforehand.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal partial class ArchiveFile
{
	protected internal BinaryWriter Writer;

	protected QdrLevel Header;

	protected bool IsOpen;

	protected List<ChannelHeader>[] Channels;

	protected List<TimestampedChannelHeader>[] TimestampedChannels;

	protected string HeaderText;

	protected CutAction Archiver;

	protected FileStream Stream;

	protected qualelia.Utility.WeekCalculator WeekCalculator;

	protected FileRegistry FileRegistry;

	public void CloseFile(bool firstHeaderFlag, bool secondHeaderFlag, bool runRegistry)
	{
		if (this.Stream != null)
		{
			try
			{
				// After patching a link, record writers can leave the stream inside earlier data,
				// so the header has to be moved to the end of the file first.
				this.Stream.Seek(0L, SeekOrigin.End);
				this.WriteHeader(firstHeaderFlag, secondHeaderFlag);
			}
			catch (Exception ex)
			{
				// A header failure is only logged, so the file is still flushed and closed.
				AcquisitionLog.Error("Error writing ASCII header: {0}", ex.ToString());
			}
			// The name is read now because Stream is set to null below.
			string fileName = this.Stream.Name;
			try
			{
				this.Writer.Flush();
			}
			finally
			{
				// This runs even if Flush throws; in that case the exception propagates and the
				// registry step is skipped.
				this.Writer = null;
				this.Stream.Close();
				this.Stream = null;
				this.Archiver = null;
			}
			if (runRegistry)
			{
				this.FileRegistry.Run(fileName);
			}
		}
	}

	public List<ChannelHeader>[] ChannelLists
	{
		get
		{
			return this.Channels;
		}
	}

	public List<TimestampedChannelHeader>[] TimestampedChannelLists
	{
		get
		{
			return this.TimestampedChannels;
		}
	}

	public string FileName
	{
		get
		{
			FileStream fileStream = this.Stream;
			if (fileStream == null)
			{
				return string.Empty;
			}
			return fileStream.Name;
		}
	}

	public void AppendHeaderLine(string key, string value)
	{
		// For example, key "unit" and value "m" append "unit:m\r\n". A null HeaderText
		// concatenates as an empty string.
		this.HeaderText += key;
		this.HeaderText += ":";
		this.HeaderText += value;
		this.HeaderText += "\r\n";
	}
}
