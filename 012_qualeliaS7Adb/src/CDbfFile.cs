/*
 * Opens a table file for reading, stamps its last write time, and hands header parsing to
 * ParseHeader, which is assumed to fill the column array and counts. Callers then read the current
 * record's columns by position through the indexer, or look up a column by name with GetField and
 * GetFieldIndex. Close and Dispose both release the reader.
 */
using System;
using System.Text;
using System.IO;
using System.Data.OleDb;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace qualelia.S7Adb
{
    [DefaultProperty("Column")]
    partial class CDbfFile : IDisposable
    {
        public String FileName;
        /// <summary>
        /// Taken in UTC when the file is opened, so it stays the same later even if the file is
        /// rewritten on disk.
        /// </summary>
        public DateTime FileTime;

        protected BinaryReader sr;
        protected CDbfField[] fields;
        protected int recordNr;  // -1 if no record read
        protected int nrRecords;
        protected int recordLength;

        public CDbfFile(String fileName)
        {
            FileStream fs = null;
            FileName = fileName;
            recordNr = -1;

            // FileShare.ReadWrite lets the file stay open here while another process still has it
            // open for writing.
            fs = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            try
            {
            sr = new BinaryReader(fs, Encoding.GetEncoding(1252));

            // file Modify time
            FileInfo info = new FileInfo(fileName);
            FileTime = info.LastWriteTimeUtc;

            ParseHeader();
            }
            catch
            {
                Close();
                fs.Close();
                throw;
            }
        }

        private void DisposeManaged()
        {
            Close();
        }

        public int RecordNr
        {
            get { return recordNr; }
        }

        [IndexerName("Field")]
        public String this[int index]
        {
            // An index equal to or past the column count, or a missing column array, raises the
            // error that names the file and current record.
            get { if (fields == null || fields.Length <= index)
                    throw CreateException();
                return fields[index].value;
            }
        }

        public int NrFields
        {
            get { return fields.Length; }
        }


        public CDbfField GetField(String name)
        {
            // Names match without regard to case, and with duplicate names the first column wins.
            for (int i = 0; i < fields.Length;i++ )
				if (String.Compare(fields[i].name, name, true) == 0)
					return fields[i];

            throw new Exception(String.Format("Error missing column {0} in {1}", name, FileName));
        }

        public int GetFieldIndex(String name)
        {
            for (int i = 0; i < fields.Length; i++)
                if (String.Compare(fields[i].name, name, true) == 0)
                    return i;

            throw new Exception(String.Format("Error missing column {0} in {1}", name, FileName));
        }

        public void Close()
        {
            
            // Setting the reader to null afterwards makes a second Close or Dispose do nothing.
            if (sr != null)
                sr.Close();
            sr = null;
        }

        protected Exception CreateException()
        {
            // Before any record is read, the record number shown is -1.
            return new Exception(String.Format("Error in {0} at record {1}"
                , FileName, recordNr.ToString()));
        }

		// Dispose() calls Dispose(true)    
		public void Dispose() 
		{
			Dispose( true );
			// call to finalizer is removed
			GC.SuppressFinalize( this );
		}


		/// <summary>
		/// With disposing false nothing is released.
		/// </summary>
		protected virtual void Dispose( [MarshalAs(UnmanagedType.U1)] bool disposing )
		{
			if( disposing )
			{
				// If disposing equals true, dispose all managed
				// and unmanaged resources.

				// Dispose managed resources.
				DisposeManaged();

			}

		}
    }
}
