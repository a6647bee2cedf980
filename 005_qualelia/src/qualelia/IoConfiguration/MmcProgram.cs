/*
 * Serves as the root of a symbol tree loaded from every file in one directory under the
 * configuration's symbol path. RescanFiles compares the directory listing and each file's UTC
 * write time with the last snapshot; when anything differs, it stores the new snapshot and clears
 * the loaded flag. LoadSymbols then parses each file into child MmcSymbol entries and reports
 * progress. FindSymbol resolves dotted names, each part optionally ending in an [n] index, against
 * the loaded children, and loads first if needed. Rescan and load failures are logged through the
 * configuration rather than thrown.
 */
namespace qualelia.IoConfiguration
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    public class MmcProgram : MmcSymbol
    {
        private ConfigurationHost configuration;
        /// <summary>
        /// Set before parsing starts, so a load that fails partway still counts as loaded until a
        /// RescanFiles call returns true.
        /// </summary>
        private bool isLoaded;
        /// <summary>
        /// files and fileTimes are parallel arrays: fileTimes[i] holds the UTC write time of
        /// files[i] at the last rescan.
        /// </summary>
        private string[] files;
        private DateTime[] fileTimes;

        /// <summary>
        /// Passes no parent to the base. Starting with an empty snapshot means the first rescan of
        /// a non-empty directory reports a change, while an empty directory returns false and
        /// leaves isLoaded false.
        /// </summary>
        public MmcProgram(ConfigurationHost configuration, string name) : base(null, name)
        {
            this.configuration = configuration;
            this.isLoaded = false;
            this.files = new string[0];
            this.fileTimes = new DateTime[0];
        }

        /// <summary>
        /// Returns false only when the listing has the same count and the same names in the same
        /// order with the same write times. Otherwise it refreshes the snapshot, clears isLoaded
        /// and returns true. After an exception it empties the snapshot, logs the error and still
        /// returns true.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool RescanFiles()
        {
            string[] currentFiles;
            int timeIndex;
            int compareIndex;
            string path = null;
            currentFiles = null;
            path = Path.Combine(this.configuration.GetSymbolPath(), base.name);
            try
            {
                currentFiles = Directory.GetFiles(path);
                // A different count is a change without any name comparison: e.g. 3 stored files
                // and 4 current ones go straight to the refresh below.
                if (currentFiles.Length == this.files.Length)
                {
                    bool changed = false;
                    compareIndex = 0;
                    while (compareIndex < currentFiles.Length)
                    {
                        // Comparison is by position, so the same files listed in a different order
                        // also count as a change.
                        if (currentFiles[compareIndex] != this.files[compareIndex] || File.GetLastWriteTimeUtc(currentFiles[compareIndex]) != this.fileTimes[compareIndex])
                        {
                            changed = true;
                            break;
                        }
                        compareIndex++;
                    }
                    if (!changed)
                    {
                        return false;
                    }
                }
                this.files = currentFiles;
                // Write times are read again here rather than kept from the comparison loop, so
                // every stored time belongs to this listing.
                this.fileTimes = new DateTime[this.files.Length];
                timeIndex = 0;
                while (timeIndex < currentFiles.Length)
                {
                    DateTime time = File.GetLastWriteTimeUtc(currentFiles[timeIndex]);
                    this.fileTimes[timeIndex] = time;
                    timeIndex++;
                }
            }
            catch (Exception exception)
            {
                this.configuration.Log(true, string.Format("Error updating program {0} in directory {1}: {2}", base.name, path, exception.Message));
                this.files = new string[0];
                this.fileTimes = new DateTime[0];
            }
            // Clearing the flag makes the next LoadSymbols, or a FindSymbol call, parse the files
            // again.
            this.isLoaded = false;
            return true;
        }

        /// <summary>
        /// Does nothing when already loaded. Otherwise it replaces the children with symbols parsed
        /// from each snapshot file in turn. The inner loop ends only when the book reaches its end,
        /// so each new MmcSymbol(this, book) has to advance it.
        /// </summary>
        public void LoadSymbols(ProgressHandler progress)
        {
            int totalSize;
            int position;
            int sizeIndex;
            int fileIndex;
            string[] fileList;
            string[] sizeFiles = null;
            CAddressBook book;
            Exception exception;
            string file;
            FileInfo info;
            string fileName = null;
            info = null;
            fileList = null;
            file = null;
            book = null;
            exception = null;
            if (this.isLoaded)
            {
                return;
            }
            try
            {
                totalSize = 0;
                position = 0;
                // File sizes are summed only when a callback exists; totalSize is the denominator
                // passed to each progress call.
                if (progress != null)
                {
                    sizeFiles = this.files;
                    sizeIndex = 0;
                    while (sizeIndex < sizeFiles.Length)
                    {
                        fileName = sizeFiles[sizeIndex];
                        info = new FileInfo(fileName);
                        totalSize += (int) info.Length;
                        sizeIndex++;
                    }
                }
                // The flag is set before parsing, so a failure below leaves isLoaded true with a
                // partial children list until RescanFiles clears it.
                this.isLoaded = true;
                base.children = new List<MmcSymbol>();
                fileList = this.files;
                fileIndex = 0;
                while (fileIndex < fileList.Length)
                {
                    file = fileList[fileIndex];
                    CAddressBook newBook = new CAddressBook(file, false);
                    bool completed = false;
                    try
                    {
                        book = newBook;
                        book.NextNonEmptyLine();
                        while (!book.IsEof)
                        {
                            base.children.Add(new MmcSymbol(this, book));
                            if (progress != null)
                            {
                                // Reports the book position plus the end positions of earlier
                                // files. E.g. after a first file ending at 100, position 20 in a
                                // second 50-byte file reports 120 of 150.
                                progress(position + (int) book.GetPosition(), totalSize);
                            }
                        }
                        // Sorting after each file keeps the list ordered across all files read so
                        // far.
                        base.children.Sort();
                        position += (int) book.GetPosition();
                        completed = true;
                    }
                    finally
                    {
                        // On failure the book is disposed here, before the exception reaches the
                        // outer catch. On success it is disposed after the try instead, so each
                        // book is disposed once.
                        if (!completed)
                        {
                            book.Dispose();
                        }
                    }
                    book.Dispose();
                    fileIndex++;
                }
            }
            catch (Exception caught)
            {
                // Any failure ends the whole load: later files are skipped and the message is
                // logged, but children keeps the symbols parsed so far.
                exception = caught;
                this.configuration.Log(true, exception.Message);
            }
        }

        /// <summary>
        /// Loads without progress reporting and, like LoadSymbols, does nothing if already loaded.
        /// </summary>
        public void Load()
        {
            this.LoadSymbols(null);
        }

        public bool IsLoaded
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.isLoaded;
            }
        }

        public ConfigurationHost MmcConfiguration
        {
            get
            {
                return this.configuration;
            }
        }

        /// <summary>
        /// The root contributes an empty string as its full name.
        /// </summary>
        public override string GetFullSymbolName()
        {
            return "";
        }

        /// <summary>
        /// Walks the dotted parts from this root and matches each one in the current symbol's
        /// Children through FindByName. It returns null for null or empty input, a level without
        /// children, an unmatched name, an empty part such as in "a..b", or any exception, e.g. a
        /// non-numeric index.
        /// </summary>
        public MmcSymbol FindSymbol(string symbolName)
        {
            string part;
            MmcSymbol symbol;
            int partIndex;
            string[] parts;
            part = null;
            if (string.IsNullOrEmpty(symbolName))
            {
                return null;
            }
            if (!this.isLoaded)
            {
                this.Load();
            }
            try
            {
                symbol = this;
                parts = symbolName.Split(new char[] { '.' });
                partIndex = 0;
                while (partIndex < parts.Length)
                {
                    if (symbol.Children == null)
                    {
                        return null;
                    }
                    part = parts[partIndex];
                    if (part.Length == 0)
                    {
                        return null;
                    }
                    // A part like "arr[3]" is split at its last '[': Substring(4, 6 - 3 - 2)
                    // yields "3", "arr" is looked up, and 3 is assigned to the found symbol's
                    // Index.
                    if (part[part.Length - 1] == ']')
                    {
                        int index = part.LastIndexOf('[');
                        int arrayIndex = int.Parse(part.Substring(index + 1, (part.Length - index) - 2));
                        part = part.Substring(0, index);
                        symbol = MmcSymbol.FindByName(symbol.Children, part);
                        if (symbol == null)
                        {
                            return null;
                        }
                        symbol.Index = arrayIndex;
                    }
                    else
                    {
                        symbol = MmcSymbol.FindByName(symbol.Children, part);
                        if (symbol == null)
                        {
                            return null;
                        }
                    }
                    // Returns as soon as the last part matches, so the null return after the loop
                    // is reached only through the caught exception.
                    if (partIndex == (parts.Length - 1))
                    {
                        return symbol;
                    }
                    partIndex++;
                }
            }
            catch (Exception)
            {
            }
            return null;
        }
    }
}
