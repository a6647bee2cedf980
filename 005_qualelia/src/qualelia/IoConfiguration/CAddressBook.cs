/*
 * Opens a configuration file, or wraps a given reader, and reads it one line at a time, splitting
 * each line into trimmed fields only when a field is first asked for. Every constructor calls
 * InternalConstructor, which sets the reader, start position, line counter and separators. Callers
 * then call NextLine or NextNonEmptyLine and read fields through the indexer or NrSegments.
 * Errors, including end of file when requested and a missing field, carry the file name and the
 * current line number.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.ServiceProcess;
using System.Security.AccessControl;
using System.Security.Principal;


namespace qualelia.IoConfiguration
{
	[System.ComponentModel.DefaultProperty("Item")]
    [System.Reflection.Obfuscation]
    public partial class CAddressBook : IDisposable
	{
		/// <summary>
		/// line number (starts with 0) of the file at the moment
		/// </summary>
		public int LineNr;
		/// <summary>
		/// string containing the input line actually processed
		/// </summary>
		public string CurrentLine;
		public string FileName;
		public DateTime FileTime;

		protected TextReader Reader;
		protected string[] segments;
		protected char[] separators;
		protected FieldInfo fiCharPos;
        protected FieldInfo fiCharLen;
		protected bool bThrowEoFException;

		public CAddressBook(string fileName, TextReader reader, [MarshalAs(UnmanagedType.U1)] bool bThrowEoFException, char[] sep)
		{
			InternalConstructor(fileName, reader, 0, 0, bThrowEoFException, sep);
		}
		public CAddressBook(string fileName, [MarshalAs(UnmanagedType.U1)] bool bThrowEoFException, char[] sep)
		{
			InternalConstructor(fileName, null, 0, 0, bThrowEoFException, sep);
		}
		/// <summary>
		/// Starts reading at byte offset filePos and counts on from lineNr, so a later pass can
		/// resume where an earlier one stopped; end of file always throws here.
		/// </summary>
		public CAddressBook(string fileName, int filePos, int lineNr) 
		{
			InternalConstructor(fileName, null, filePos, lineNr, true, null);
		}
		public CAddressBook(string fileName, [MarshalAs(UnmanagedType.U1)] bool bThrowEoFException)
		{
			InternalConstructor(fileName, null, 0, 0, bThrowEoFException, null);
		}
		public CAddressBook(string fileName)
		{
			InternalConstructor(fileName, null, 0, 0, true, null);
		}

		private void ReleaseReader()
		{
			Close();
		}

		/// <summary>
		/// Asking for a field past the last one throws an error naming the file and line, e.g. "a\t
		/// b \t" yields "a", "b", "" so index 3 throws.
		/// </summary>
		public string this[int index]
		{
			get
			{
				if (segments == null)
					ParseCurrentLine();
				if (segments == null || segments.Length <= index)
					throw CreateException();
				return segments[index];
			}
		}

		public int NrSegments
		{
			get
			{
				if (segments == null)
					ParseCurrentLine();
				return segments.Length;
			}
		}

		public bool IsEof
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return CurrentLine == null; 
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool NextLine()
		{
			++LineNr;
			CurrentLine = Reader.ReadLine();
			if (CurrentLine == null)
			{
				segments = null;
				if (bThrowEoFException)
					throw CreateException();
				return false;
			}
			// Clearing the fields makes the next field access parse the new line.
			segments = null;
			return true;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public bool NextNonEmptyLine()
		{
			// With end-of-file exceptions on, NextLine throws instead of ending this loop; a line
			// of only blanks has nonzero length and counts as non-empty.
			while (NextLine())
			{
				if (CurrentLine.Length != 0)
					break;
			}
			return CurrentLine != null;
		}

		public void Close()
		{
			if (Reader != null)
				Reader.Close();
			// Setting the reader to null makes a repeated Close or Dispose harmless, but NextLine
			// must not be called afterwards.
			Reader = null;
		}
		protected void InternalConstructor(string fileName, TextReader reader, int filePos, int lineNr, [MarshalAs(UnmanagedType.U1)] bool bThrowEoFException, char[] sep)
		{
			FileName = fileName;
			LineNr = lineNr;
			this.bThrowEoFException = bThrowEoFException;
			StreamReader streamReader = null;
			Stream stream = null;
			FileInfo fileInfo = null;
            Type t = null;
			if (reader == null)
			{
				// ReadWrite sharing lets other processes keep writing the file while it is read.
				stream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
				stream.Position = filePos;
				streamReader = new StreamReader(stream, Encoding.GetEncoding(1252));
				fileInfo = new FileInfo(fileName); 
				FileTime = fileInfo.LastWriteTimeUtc;
				t = streamReader.GetType();
				fiCharPos = t.GetField("charPos", BindingFlags.Instance | BindingFlags.NonPublic);
				fiCharLen = t.GetField("charLen", BindingFlags.Instance | BindingFlags.NonPublic);
				// Mono's StreamReader names these fields with a leading underscore
				fiCharPos = fiCharPos ?? t.GetField("_charPos", BindingFlags.Instance | BindingFlags.NonPublic);
				fiCharLen = fiCharLen ?? t.GetField("_charLen", BindingFlags.Instance | BindingFlags.NonPublic);
				Reader = streamReader;
			}
			else
			{
				FileTime = DateTime.Now;
				Reader = reader;
			}		

			if (sep == null)
				separators = new char[] { '\t' };
			else
				separators = sep;
		}

		protected Exception CreateException()
		{
            int l = LineNr;
			return new Exception(Localizer.Text("ErrInFileAtLine", FileName, l.ToString()));
		}

		protected virtual void ParseCurrentLine()
		{
			if (CurrentLine == null)
			{
				segments = new string[0];
			}
			else
			{
				// Adjacent separators produce empty fields, which are kept.
				segments = CurrentLine.Split(separators);
				for (int i = 0; i < segments.Length; ++i)
					segments[i] = segments[i].Trim();
			}
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if(disposing)
				ReleaseReader();
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		} // Dispose()
	}
}
