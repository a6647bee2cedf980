/*
 * Holds a single, lazily created cache of OpenPCS blocks and finds variables in it by dotted path.
 * Load marks the cache loaded before calling LoadAddressBooks, so a later Load(false) returns
 * false at once, whatever that call returned. SetBlocks can install a list built elsewhere
 * instead. TryFindVariable treats every part but the last as a block name, descends through nested
 * Blocks, and looks up the last part as a variable of the final block, ignoring case.
 */
namespace qualelia.IoConfiguration
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    public partial class OpenPcsSymbolCache
    {
        /// <summary>
        /// The one instance handed out by Current, created on its first access.
        /// </summary>
        protected static OpenPcsSymbolCache current;
        /// <summary>
        /// Static, and replaced with a new OpenPcsErrorLogger each time the constructor runs.
        /// </summary>
        protected static LoggerBase logger;
        protected string symbolPath;
        protected bool bLoaded;
        protected List<COpenPcsBlock> blocks;

        public static OpenPcsSymbolCache Current
        {
            get
            {
                if (current == null)
                {
                    current = new OpenPcsSymbolCache();
                }
                return current;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Load([MarshalAs(UnmanagedType.U1)] bool force)
        {
            if (this.bLoaded && !force)
            {
                return false;
            }
            this.bLoaded = true;
            return this.LoadAddressBooks();
        }

        /// <summary>
        /// Empties the existing list in place, so any caller holding the list from Blocks sees it
        /// emptied too; the next lookup loads again.
        /// </summary>
        public virtual void Clear()
        {
            this.blocks.Clear();
            this.bLoaded = false;
        }

        public void LogError(string message)
        {
            logger.LogError(message);
        }

        public List<COpenPcsBlock> Blocks
        {
            get
            {
                return this.blocks;
            }
        }

        /// <summary>
        /// Ignores null and leaves the current list and flag unchanged. Otherwise it keeps the
        /// given list by reference and marks the cache loaded, so lookups skip LoadAddressBooks.
        /// </summary>
        public void SetBlocks(List<COpenPcsBlock> blocks)
        {
            if (blocks != null)
            {
                this.blocks = blocks;
                this.bLoaded = true;
            }
        }

        /// <summary>
        /// E.g. "Main.Sub.Speed" finds block Main at top level, then Sub within Main.Blocks, then
        /// Speed in Sub.Variables. A path with no dot, such as "Speed", skips the loop, leaves
        /// foundBlock null and returns false. When only the variable is missing, foundBlock stays
        /// set and foundVariable is null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool TryFindVariable(string path, ref COpenPcsBlock foundBlock, ref COpenPcsVar foundVariable)
        {
            string[] parts = null;
            int partIndex;
            COpenPcsBlock block;
            List<COpenPcsBlock> searchBlocks = null;
            block = null;
            foundBlock = null;
            foundVariable = null;
            if (path == null)
            {
                return false;
            }
            if (!this.bLoaded)
            {
                this.Load(false);
            }
            parts = path.Split(new char[] { '.' });
            if (parts.Length < 1)
            {
                return false;
            }
            searchBlocks = this.blocks;
            partIndex = 0;
            while (partIndex < (parts.Length - 1))
            {
                block = FindBlockByName(parts[partIndex], searchBlocks);
                if (block == null)
                {
                    foundBlock = null;
                    return false;
                }
                foundBlock = block;
                searchBlocks = block.Blocks;
                partIndex++;
            }
            if (foundBlock == null)
            {
                return false;
            }
            foundVariable = FindVariableByName(parts[parts.Length - 1], foundBlock.Variables);
            return (foundVariable != null);
        }

        public COpenPcsVar FindVariable(string path)
        {
            COpenPcsBlock block = null;
            COpenPcsVar variable = null;
            // Discards the block found on the way and returns the variable only on success, or
            // null otherwise.
            return (this.TryFindVariable(path, ref block, ref variable) ? variable : null);
        }

        /// <summary>
        /// Protected, so instances come from Current or from subclasses; the symbol path comes from
        /// ConfigLoader under the OpenPCS key.
        /// </summary>
        protected OpenPcsSymbolCache()
        {
            this.blocks = new List<COpenPcsBlock>();
            this.symbolPath = ConfigLoader.GetSymbolPath("OpenPCS");
            this.bLoaded = false;
            logger = new OpenPcsErrorLogger();
        }

        /// <summary>
        /// Deletes the symbol directory with all its contents, then creates it empty. Each step
        /// logs its own failure and carries on, so a failed delete still attempts the create.
        /// </summary>
        protected void RecreateSymbolDirectory()
        {
            Exception createException;
            Exception deleteException = null;
            createException = null;
            try
            {
                if (Directory.Exists(this.symbolPath))
                {
                    Directory.Delete(this.symbolPath, true);
                }
            }
            catch (Exception caught)
            {
                deleteException = caught;
                this.LogError(string.Format("Error deleting addressbooks in {0} : {1}", this.symbolPath, deleteException.Message));
            }
            try
            {
                Directory.CreateDirectory(this.symbolPath);
            }
            catch (Exception caught)
            {
                createException = caught;
                this.LogError(string.Format("Error creating addressbookpath at {0} : {1}", this.symbolPath, createException.Message));
            }
        }

        /// <summary>
        /// Linear search with a case-insensitive, culture-sensitive compare that returns the first
        /// match, so a later block with a duplicate name is never returned.
        /// </summary>
        public static COpenPcsBlock FindBlockByName(string name, List<COpenPcsBlock> list)
        {
            int index = 0;
            while (index < list.Count)
            {
                if (string.Compare(name, list[index].Name, true) == 0)
                {
                    return list[index];
                }
                index++;
            }
            return null;
        }

        /// <summary>
        /// Same first-match, case-insensitive linear search, applied to a block's variables.
        /// </summary>
        public static COpenPcsVar FindVariableByName(string name, List<COpenPcsVar> list)
        {
            int index = 0;
            while (index < list.Count)
            {
                if (string.Compare(name, list[index].Name, true) == 0)
                {
                    return list[index];
                }
                index++;
            }
            return null;
        }
    }
}
