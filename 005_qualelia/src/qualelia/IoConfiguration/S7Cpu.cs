/*
 * Builds the CPU, program, block and connector tree from an address book file, reading it lazily
 * in stages. S7Cpu.Attach records the file name, time and the position just after the FP header.
 * LoadPending later reopens the book there and fills FPs, either from a binary index file next to
 * the book or by scanning the book and writing that index. Each S7FP keeps its own file position
 * and reads its blocks on first Load. Each S7Block reads its connector lines in its constructor.
 * At every reopen, the file time is compared with the time recorded at attach, so a file that
 * changed in between raises ErrInvalidFile and nothing is read from it.
 */
namespace qualelia.IoConfiguration
{
    using global::System;
    using global::System.Collections;
    using global::System.IO;
    using global::System.Runtime.Serialization;
    using global::System.Runtime.Serialization.Formatters.Binary;
    using global::System.Runtime.InteropServices;
    using global::System.Windows.Forms;

    public class S7Cpu : qualelia.IoConfiguration.CSymbolObject
    {
        /// <summary>
        /// Set by Attach and cleared by the manager before each scan; a CPU still false after the
        /// scan is removed.
        /// </summary>
        public bool addressbookAttached;
        public ArrayList FPs;
        
        private global::S7ConfigurationManager configuration;
        private string fileName;
        /// <summary>
        /// Compared with the book's time at attach, at pending load and in the index file, to
        /// detect a changed file.
        /// </summary>
        private DateTime fileTime;
        /// <summary>
        /// A value greater than 0 means the programs have not been read yet; IsLoaded reports true
        /// once it reaches 0.
        /// </summary>
        private int filePosition;
        private int fileLineNr;

        public S7Cpu(global::S7ConfigurationManager manager, string name) : base(null, name)
        {
            this.configuration = manager;
            this.addressbookAttached = false;
            this.filePosition = 0;
            this.fileLineNr = 0;
            this.FPs = new ArrayList();
        }

        /// <summary>
        /// Returns false when the same file (name compared case-insensitively) with the same time
        /// is attached again. In that case the FPs built earlier and any pending position are kept.
        /// Otherwise it clears FPs and sets Capacity to fpCount, which is the number of programs
        /// the index build reads; fpCount 5 means the scan stops after 5 FP lines.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Attach(CAddressBook book, int fpCount)
        {
            // A second, different file for a CPU that is already attached is rejected, and the CPU
            // is left unattached.
            if (this.addressbookAttached && string.Compare(book.FileName, this.fileName, true) != 0)
            {
                this.addressbookAttached = false;
                throw new ConfigException("ErrDoubleAddressbook", new string[] { this.Name, this.fileName, book.FileName });
            }
            this.addressbookAttached = true;
            if ((string.Compare(book.FileName, this.fileName, true) == 0) && (book.FileTime == this.fileTime))
            {
                return false;
            }
            this.FPs.Clear();
            this.FPs.Capacity = fpCount;
            this.fileName = book.FileName;
            this.fileTime = book.FileTime;
            // The position and line number are taken after the FP header line, so LoadPending
            // resumes at the first program entry.
            this.filePosition = (int)book.GetPosition();
            this.fileLineNr = book.LineNr;
            return true;
        }

        /// <summary>
        /// The file name is cleared, so the next Attach never matches and always reloads.
        /// </summary>
        public void Reset()
        {
            this.addressbookAttached = false;
            this.FPs.Clear();
            this.fileName = string.Empty;
            this.fileTime = DateTime.Now;
            this.filePosition = 0;
        }

        /// <summary>
        /// Does nothing unless a position is pending. The book is reopened at the saved position
        /// and line number. The CPU's programs then come from the index file when it is valid, and
        /// from a scan of the book otherwise.
        /// </summary>
        public void LoadPending(global::ProgressCallback2 progress)
        {
            CAddressBook book = null;
            string indexFile = null;
            Exception error = null;
            if (this.filePosition > 0)
            {
                try
                {
                    book = new CAddressBook(this.fileName, this.filePosition, this.fileLineNr);
                    // Cleared right after opening, so a failed load is not retried and the CPU
                    // counts as loaded from here on.
                    this.filePosition = 0;
                    if (book.FileTime != this.fileTime)
                    {
                        throw new ConfigException("ErrInvalidFile", new string[] { this.fileName });
                    }
                    // The index file name is the book file name with its last character replaced
                    // by '6': "plant.adr" becomes "plant.ad6".
                    indexFile = book.FileName.Substring(0, book.FileName.Length - 1) + '6';
                    if (!this.LoadIndexFile(indexFile, progress))
                    {
                        this.CreateIndexFile(book, indexFile, progress);
                    }
                    // Sorting after either path gives the same order whether the programs came
                    // from the index or from a scan.
                    this.FPs.Sort();
                }
                catch (Exception exception)
                {
                    error = exception;
                    this.configuration.Log(true, error.Message);
                }
                finally
                {
                    if (book != null)
                    {
                        book.Close();
                    }
                }
            }
        }

        public void Load()
        {
            this.LoadPending(null);
        }

        public override string GetFullSymbolName()
        {
            return this.Name;
        }

        public string FileName
        {
            get
            {
                return this.fileName;
            }
        }

        public DateTime FileTime
        {
            get
            {
                return this.fileTime;
            }
        }

        public bool IsLoaded
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.filePosition <= 0;
            }
        }

        public global::S7ConfigurationManager S7Configuration
        {
            get
            {
                return this.configuration;
            }
        }

        /// <summary>
        /// Returns true only when the index deserializes and its stored file time equals the CPU's.
        /// A missing, locked or unreadable file, a type outside those the binder allows, or a stale
        /// time returns false, and the caller then rebuilds the index.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool LoadIndexFile(string indexFile, global::ProgressCallback2 progress)
        {
            int i;
            global::ProgramFileIndex index;
            FileStream stream = null;
            global::ProgramFileIndex.ProgramEntry entry;
            BinaryFormatter formatter = null;
            index = null;
            entry = null;
            try
            {
                // FileShare.None keeps other handles off the file while it is read.
                stream = File.Open(indexFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                formatter = new BinaryFormatter();
                formatter.Binder = new IndexFileBinder();
                index = (global::ProgramFileIndex)formatter.Deserialize(stream);
                if (index.fileTime != this.fileTime)
                {
                    return false;
                }
                for (i = 0; i < index.Entries.Count; i++)
                {
                    if (progress != null)
                    {
                        progress(i, index.Entries.Count);
                    }
                    entry = (global::ProgramFileIndex.ProgramEntry)index.Entries[i];
                    // Each entry carries a program's name, block count, position and line number,
                    // so no program needs to be found by scanning the book.
                    this.FPs.Add(entry.CreateS7Fp(this));
                }
                return true;
            }
            catch (Exception)
            {
                this.FPs.Clear();
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
            return false;
        }

        /// <summary>
        /// Deletes any old index first, then scans the book from the current position. It builds
        /// one program per "FP" line until the count reaches the capacity set by Attach, and writes
        /// all entries to the index file. On any error the failure is logged and the partial file
        /// is deleted, so LoadIndexFile cannot later pick up half an index.
        /// </summary>
        private void CreateIndexFile(CAddressBook book, string indexFile, global::ProgressCallback2 progress)
        {
            int blockCount;
            int i;
            int j;
            FileStream stream;
            global::ProgramFileIndex.ProgramEntry entry;
            global::ProgramFileIndex index = null;
            entry = null;
            stream = null;
            Exception error;
            BinaryFormatter formatter = null;
            error = null;
            this.DeleteFile(indexFile);
            try
            {
                this.configuration.Log(false, string.Format("Creating index file for addressbook {0}", book.FileName));
                index = new global::ProgramFileIndex(this.fileTime);
                blockCount = 0;
                // The scan ends when the programs announced in the CPU header have all been found.
                while (this.FPs.Count < this.FPs.Capacity)
                {
                    book.NextNonEmptyLine();
                    // While blocks of the current program remain, each "FB" line consumes one of
                    // them, and its connector lines (the count in the fourth token) are skipped
                    // without being parsed.
                    if ((string.Compare(book[0], "FB") == 0) && (blockCount > 0))
                    {
                        blockCount--;
                        int nr_conns = int.Parse(book[3]);
                        for (j = 0; j < nr_conns; j++) {
                            book.NextLine();
                        }
                    }
                    else if ((string.Compare(book[0], "FP") == 0) && (blockCount == 0))
                    {
                        // A new program starts only after the previous one's blocks are used up.
                        // Its third token gives the block count, and the position after this line
                        // is stored so that S7FP can later read its blocks from there.
                        blockCount = int.Parse(book[2]);
                        int linecount = (int) book.GetPosition();
                        entry = new global::ProgramFileIndex.ProgramEntry(book[1], blockCount, linecount, book.LineNr);
                        index.Entries.Add(entry);
                        this.FPs.Add(entry.CreateS7Fp(this));
                        // A program named "SYMBOL" has no FB lines; its count is the number of
                        // connector lines that follow, and those are skipped here.
                        if( string.Compare( book[1], "SYMBOL" ) == 0 )
                        {
                            for( i = 0; i < blockCount; i ++ )
                            {
                                book.NextLine();
                            }
                            blockCount = 0;
                        }
                        if( progress != null )
                        {
                            progress( this.FPs.Count, this.FPs.Capacity );
                        }
                    }
                }
                // The index carries the file time passed to its constructor, which LoadIndexFile
                // compares on the next load.
                stream = File.Create( indexFile );
                formatter = new BinaryFormatter();
                formatter.Serialize( stream, index );
                stream.Close();
                this.configuration.Log( false, "Index file created successfully" );
                return;
            }
            catch( Exception exception )
            {
                error = exception;
                this.configuration.Log( true, global::Localizer.GetString( "ErrCreateIndexFile", this.Name, error.Message ) );
                if( stream != null )
                {
                    try
                    {
                        stream.Close();
                    }
                    catch( Exception )
                    {
                    }
                }
                this.DeleteFile( indexFile );
                return;
            }
        }

        /// <summary>
        /// Errors, such as a missing file, are ignored, so the method works as a delete-if-present.
        /// </summary>
        private void DeleteFile(string path)
        {
            try
            {
                File.Delete(path);
                return;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Restricts deserialization of the index file to the index, entry and ArrayList types. Any
        /// other type name throws, which LoadIndexFile catches and turns into a rebuild.
        /// </summary>
        private sealed class IndexFileBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(global::ProgramFileIndex).FullName)
                {
                    return typeof(global::ProgramFileIndex);
                }
                if (typeName == typeof(global::ProgramFileIndex.ProgramEntry).FullName)
                {
                    return typeof(global::ProgramFileIndex.ProgramEntry);
                }
                if (typeName == typeof(ArrayList).FullName)
                {
                    return typeof(ArrayList);
                }
                throw new SerializationException("Unexpected type in index file: " + typeName);
            }
        }
    }

    /// <summary>
    /// A program of a CPU. Its blocks are read from the CPU's address book on first Load, starting
    /// from the position and line number it was given at creation.
    /// </summary>
    public class S7FP : qualelia.IoConfiguration.CSymbolObject
    {
        public ArrayList FBs;
        
        private int filePosition;
        private int fileLineNr;
        
        /// <summary>
        /// The ArrayList capacity records blockCount, and LoadBlocks reads until the count reaches
        /// it.
        /// </summary>
        public S7FP(S7Cpu cpu, string name, int blockCount, int position, int lineNr) : base(cpu, name)
        {
            this.FBs = new ArrayList(blockCount);
            this.filePosition = position;
            this.fileLineNr = lineNr;
        }

        /// <summary>
        /// Runs only while FBs is empty. It reopens the CPU's file at this program's position and
        /// checks that the file time still matches the CPU's. A program with no blocks therefore
        /// stays empty and reopens the file on every call.
        /// </summary>
        public void LoadBlocks(global::ProgressCallback2 progress)
        {
            CAddressBook book = null;
            S7Cpu cpu = null;
            Exception error = null;
            if (this.FBs.Count == 0)
            {
                book = null;
                try
                {
                    cpu = (S7Cpu)this.parent;
                    book = new CAddressBook(cpu.FileName, this.filePosition, this.fileLineNr);
                    DateTime cpuFileTime = cpu.FileTime;
                    if (book.FileTime != cpuFileTime)
                    {
                        throw new ConfigException("ErrInvalidFile", new string[] { book.FileName });
                    }
                    // The "SYMBOL" program becomes one unnamed block whose connector count is the
                    // program's block count, read straight from the following lines.
                    if (string.Compare(this.Name, "SYMBOL") == 0)
                    {
                        this.FBs.Add(new S7Block(this, string.Empty, book, this.FBs.Capacity));
                        if (progress != null)
                        {
                            progress(this.FBs.Count, this.FBs.Capacity);
                        }
                    }
                    else
                    {
                        // Lines other than "FB" are passed over; each "FB" line becomes a block,
                        // and the block reads its own connector lines, so the loop resumes after
                        // them.
                        while (this.FBs.Count < this.FBs.Capacity)
                        {
                            book.NextLine();
                            if (string.Compare(book[0], "FB") == 0)
                            {
                                this.FBs.Add(new S7Block(this, book));
                                if (progress != null)
                                {
                                    progress(this.FBs.Count, this.FBs.Capacity);
                                }
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    error = exception;
                    ((S7Cpu)this.parent).S7Configuration.Log(true, error.Message);
                }
                finally
                {
                    if (book != null)
                    {
                        book.Close();
                    }
                }
            }
        }

        public void Load()
        {
            this.LoadBlocks(null);
        }
    }

    /// <summary>
    /// A function block holding the connectors read from the lines that follow its header.
    /// </summary>
    public class S7Block : qualelia.IoConfiguration.CSymbolObject
    {
        public ArrayList Connectors;
        
        /// <summary>
        /// Used for the "SYMBOL" program: it reads connectorCount lines and sorts the connectors,
        /// unlike the FB constructor below.
        /// </summary>
        public S7Block(S7FP fp, string name, qualelia.IoConfiguration.CAddressBook book, int connectorCount)
        :
        base(fp, name)
        {
            this.Connectors = new ArrayList(connectorCount);
            while (this.Connectors.Count < connectorCount)
            {
                book.NextLine();
                this.Connectors.Add(new global::qualelia.IoConfiguration.S7Connector(this, book));
            }
            this.Connectors.Sort();
        }

        /// <summary>
        /// Built from an "FB" line whose second token is the block name and whose fourth token is
        /// the connector count. Its connectors keep file order.
        /// </summary>
        public S7Block(S7FP fp, qualelia.IoConfiguration.CAddressBook book)
        :
        base(fp, book[1])
        {
            int connectorCount = int.Parse(book[3]);
            this.Connectors = new ArrayList(connectorCount);
            while (this.Connectors.Count < connectorCount)
            {
                book.NextLine();
                this.Connectors.Add(new global::qualelia.IoConfiguration.S7Connector(this, book));
            }
        }

        /// <summary>
        /// Returns -1 for a block without connectors. Otherwise it returns the byte offset of the
        /// first connector, which is the lowest sorted entry for "SYMBOL" blocks and the first in
        /// file order for the others.
        /// </summary>
        public int GetFirstConnectorIndex()
        {
            if (this.Connectors.Count == 0)
            {
                return -1;
            }
            else
            {
                return (((global::qualelia.IoConfiguration.S7Connector)this.Connectors[0])).GetByteOffset();
            }
        }
    }
}
