/*
 * Builds two kinds of tab-separated address book text files, both written in code page 1252.
 * CreateAddressbook reads a column-based export through XPAdvRtNames and walks its rows by nesting
 * level, with ParseBlock recursing, into a tree of blocks and variables under the given resource.
 * Arrays are expanded into one entry per index, empty blocks are dropped, contents are sorted
 * naturally and the tree is written out. CreateRfmAddressbook queries CMBRTCom for boards and
 * global variable instances, lays each instance's variables out at consecutive offsets and writes
 * one flat block per instance, taking units and descriptions from CDBVariablesList. Both paths
 * poll the shared flag set by Abort, and the column index fields must be set by CreateAddressbook
 * before ParseBlock reads rows.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;

using qualelia;
using qualelia.Utility;
using qualelia.IoConfiguration;
using qualelia.Client.XPactAdb.Properties;

namespace qualelia.Client.XPactAdb
{
    /// <summary>
    /// Class to generate x-Pact
    /// </summary>
    internal class XPAdvAdbGen
    {
        /// <summary>
        /// Set only by Abort and never cleared, so once an instance is aborted, any later call on
        /// it returns early without writing a destination file.
        /// </summary>
        bool bAbort = false;

        /// <summary>
        /// Column positions found from the header names in CreateAddressbook; ParseBlock reads
        /// every row through these indexes.
        /// </summary>
        int nameCol;
        int levelCol;
        int typeCol;
        int kindCol;
        int typeNrCol;
        int epNrCol;
        int offsetCol;
        int sizeCol;
        /// <summary>
        /// Highest index among the looked-up columns; rows with no more than maxCol segments are
        /// skipped, so every row that is read has all needed columns.
        /// </summary>
        int maxCol;
        int commentCol;

        /// <summary>
        /// Orders the variables and child blocks in Sort(CXPAdvBlock).
        /// </summary>
        qualelia.Utility.SymbolObjectNumericComparer naturalComparer = new qualelia.Utility.SymbolObjectNumericComparer();

        #region Variable and blocktype information
        /// <summary>
        /// Codes found in the "Type Kind" column. They are powers of two but are compared by
        /// equality, and only five of them map to a block image in GetBlockImageIndex.
        /// </summary>
        private const int LCOOS_VAREXP_PRG_INST  = 1;   // allgemeine Struktur
        private const int LCOOS_VAREXP_GV_OBJ    = 2;   // globale Daten
        private const int LCOOS_VAREXP_PRG_TYPE  = 4;   // PRG Typdeklaration
        private const int LCOOS_VAREXP_FB_TYPE   = 8;   // FB  Typdeklaration
        private const int LCOOS_VAREXP_FUN_TYPE  = 16;  // FUN Typdeklaration
        private const int LCOOS_VAREXP_STRUCT_TYPE=32;  // STRUCT Typdeklaration
        private const int LCOOS_VAREXP_DIRECT_TYPE = 64;// DIRECT Typ
        private const int LCOOS_VAREXP_ELEM_TYPE = 128; // Variablen
        private const int LCOOS_VAREXP_ARRAY_TYPE = 256; // Array
        private const int LCOOS_VAREXP_ARRAY_RANGE= 512; // Wertebereich eines ARRAY
        private const int LCOOS_VAREXP_GV_TYPE   = 1024;// GV Typ eines externen Projektes
        #endregion

        /// <summary>
        /// Creates a new XPAdvAdbGen
        /// </summary>
        public XPAdvAdbGen() {
        }

        /// <summary>
        /// Aborts the generation
        /// </summary>
        public void Abort() {
            // Polled by the parse loops and the RFM query loop, so the stop takes effect at the
            // next row.
            bAbort = true;
        }

        #region XPact resource

        /// <summary>
        /// Create a new advanced addressbook file
        /// </summary>
        /// <param name="res">The SIGRAPH blocks configuration</param>
        /// <param name="destFile">The destination file</param>
        /// <param name="sourceFile">The source (.adb) file</param>
        /// <param name="progress">Progress reporter interface</param>
        public void CreateAddressbook(CXPAdvResource res, string destFile, string sourceFile, IXPAdvProgressReporter progress) {
            // NextLine scales parse progress to at most 95; nothing reports progress after parsing
            // ends.
            progress.StartPhase(Resources.ParseCsvFile, 100);
            // The old file is removed before parsing starts, so an abort or an exception leaves no
            // destination file behind.
            if (File.Exists(destFile)) {
                //make sure it is writable
                File.Delete(destFile);
            }

            //read source file
            using (XPAdvRtNames namesFile = new XPAdvRtNames(sourceFile)) {
                // Every column except Longname is looked up with false. Longname is looked up with
                // true, and ParseBlock allows it to be negative.
                nameCol = namesFile.GetColumnIndex("Name", false);
                levelCol = namesFile.GetColumnIndex("Level", false);
                typeCol = namesFile.GetColumnIndex("Type", false);
                kindCol = namesFile.GetColumnIndex("Type Kind", false);
                typeNrCol = namesFile.GetColumnIndex("Numerical Type", false);
                epNrCol = namesFile.GetColumnIndex("EP-Nr.", false);
                offsetCol = namesFile.GetColumnIndex("Offset", false);
                sizeCol = namesFile.GetColumnIndex("Size", false);
                commentCol = namesFile.GetColumnIndex("Longname", true);

                // Nested Max over all nine indexes, including commentCol.
                maxCol = Math.Max(nameCol,
                    Math.Max(levelCol,
                    Math.Max(typeCol,
                    Math.Max(kindCol,
                    Math.Max(typeNrCol,
                    Math.Max(epNrCol,
                    Math.Max(offsetCol,
                    Math.Max(sizeCol, commentCol))))))));
                               

                // True means the current line has been used and the next one must be read.
                // ParseBlock returns false while the first row of the next block is still current,
                // so that row is handled here without reading ahead.
                bool bColProcessed = true;
                while (!bAbort) {
                    try {
                        // ParseBlock returning true and NextLine returning false both mean the end
                        // of the input.
                        if (bColProcessed && !NextLine(namesFile, progress)) //Reconstruct does not have AT end of file
                            break;
                        bColProcessed = true;

                        // Rows without enough segments are skipped, even at the top level.
                        if (namesFile.NrSegments <= maxCol)
                            continue;

                        // Every dot in a name is escaped, so a.b is stored as a\.b.
                        string name = namesFile[nameCol].Replace(".","\\.");

                        int type;
                        // Top-level rows with a non-numeric kind are skipped.
                        if (!int.TryParse(namesFile[kindCol], out type))
                            continue;
                        // Only kinds with an image index start a top-level block, so a variable
                        // row (kind 128) at the top level is ignored.
                        int imageIndex = GetBlockImageIndex(type);
                        if (imageIndex < 0)
                            continue;

                        CXPAdvBlock curBlock = new CXPAdvBlock(res, name, imageIndex);
                        res.Blocks.Add(curBlock);

                        // int.Parse throws on a non-numeric level; the catch below wraps that
                        // exception.
                        int level = int.Parse(namesFile[levelCol]);
                        bColProcessed = false;
                        // ParseBlock reads every row deeper than this level into curBlock. True
                        // means the end of the file was hit while inside the block.
                        if(ParseBlock(namesFile, curBlock, level, progress)) //reached end of array without end of block
                            break;
                    } catch (Exception ex) {
                        // Any failure is reported with the current line number and the file name,
                        // with the original exception kept as the inner one.
                        throw new Exception(string.Format(Resources.ErrorAdbResCreate, namesFile.LineNr, namesFile.FileName), ex);
                    }
                }
            }
            // Blocks already added to res stay there, but nothing is cleaned, sorted or written.
            if (bAbort)
                return;
            
            //remove empty blocks
            RemoveEmptyBlocks(res.Blocks);

            //sort
            Sort(res);

            //write to file
            string dir = Path.GetDirectoryName(destFile);
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
            // append is false, so the file is created anew; code page 1252 fixes the byte encoding
            // of names and comments.
            using (StreamWriter writer = new StreamWriter(destFile, false, Encoding.GetEncoding(1252))) {
                // Version.ToString(3) gives the first three parts, e.g. 1.2.3 from 1.2.3.4.
                writer.WriteLine("Author:\tX-Pact advanced addressbook builder v" + GetType().Assembly.GetName().Version.ToString(3));
                writer.WriteLine("Created:\t" + res.LastModifiedTime.ToString());
                writer.WriteLine("Source:\t" + sourceFile);
                writer.WriteLine("Resource:\t" + res.GetFullSymbolName());
                writer.WriteLine("NrBlocks:\t" + res.Blocks.Count.ToString());
                writer.WriteLine();
                // Top-level blocks are written at indent level 0; children are indented by one
                // more tab per level.
                foreach (CXPAdvBlock block in res.Blocks)
                    WriteBlock(block, writer, 0);
            }
        }

        /// <summary>
        /// Moves to the next non-empty line. On every 50th line it reports progress from byte
        /// position over file size, scaled to 95, e.g. position 500 of 1000 gives 47.
        /// </summary>
        private bool NextLine(XPAdvRtNames namesFile, IXPAdvProgressReporter progress) {
            if (!namesFile.NextNonEmptyLine())
                return false;
            if (namesFile.LineNr % 50 == 0)
                progress.UpdateProgress((int)(namesFile.GetPosition() * 95 / namesFile.FileSize));
            return true;
        }

        /// <summary>
        /// Returns the tree image for the kinds that form blocks and -1 for all others (PRG_TYPE,
        /// DIRECT, ELEM, ARRAY, ARRAY_RANGE, GV_TYPE and unknown codes).
        /// </summary>
        private int GetBlockImageIndex(int kind) {
            switch (kind) {
                case LCOOS_VAREXP_PRG_INST:
                    return XPactImageList.Program;
                case LCOOS_VAREXP_GV_OBJ:
                    return XPactImageList.GlobVar;
                case LCOOS_VAREXP_FB_TYPE:
                    return 11;
                case LCOOS_VAREXP_FUN_TYPE:
                    return 10;
                case LCOOS_VAREXP_STRUCT_TYPE:
                    return XPactImageList.Structure;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Adds rows deeper than curLevel to curBlock. Returns true at the end of the input.
        /// Returns false when a row at or above curLevel is reached, leaving that row current for
        /// the caller, and also on abort.
        /// </summary>
        private bool ParseBlock(XPAdvRtNames namesFile, CXPAdvBlock curBlock, int curLevel, IXPAdvProgressReporter progress) {
            // Same convention as in CreateAddressbook: false means the current row has not been
            // used yet.
            bool bColProcessed = true;
            while (!bAbort) {
                if (bColProcessed && !NextLine(namesFile, progress))
                    return true;
                bColProcessed = true;

                if (namesFile.NrSegments <= maxCol)
                    continue;

                int level;
                if (!int.TryParse(namesFile[levelCol], out level))
                    continue;
                // E.g. with curLevel 1, a row at level 1 or 0 ends this block, and the caller sees
                // that row next.
                if (level <= curLevel)
                    return false; //next block or array ended

                string name = namesFile[nameCol].Replace(".", "\\.");
                string typeString = namesFile[typeCol];
                
                int type;
                //if type not found, try next line (one level deeper)
                if (!int.TryParse(namesFile[kindCol], out type))
                    continue;
                // Plain variable rows need numeric type number, EP number and offset; int.Parse
                // throws otherwise.
                if (type == LCOOS_VAREXP_ELEM_TYPE) {
                    //initialize rest of variable data
                    int typeNr = int.Parse(namesFile[typeNrCol]);
                    int epNr = int.Parse(namesFile[epNrCol]);
                    int offset = int.Parse(namesFile[offsetCol]);
                    string comment = commentCol >= 0 ? namesFile[commentCol] : "";

                    curBlock.Variables.Add(new CXPAdvVar(curBlock, name, typeString, typeNr, epNr, offset, comment));
                } else if (type == LCOOS_VAREXP_ARRAY_TYPE) {
                    //read comment 
                    string arrayComment = commentCol >= 0 ? namesFile[commentCol] : "";

                    //read all array ranges
                    List<string> ranges = new List<string>();
                    // The rows after an array row describe its dimensions (kind 512), one row per
                    // dimension. The first row of another kind ends the loop and stays current as
                    // the array's element type.
                    while (NextLine(namesFile, progress)) {
                        // Unlike the checks above, a non-numeric kind here throws.
                        type = int.Parse(namesFile[kindCol]);
                        if (type != LCOOS_VAREXP_ARRAY_RANGE)
                            break;

                        typeString = namesFile[typeCol];
                        // A range is parsed as "[from..to]". E.g. "[0..2]": the first dot is at 2,
                        // so from is Substring(1,1) = "0"; the last dot is at 3, so to is
                        // Substring(4, 6-3-2 = 1) = "2".
                        int p = typeString.IndexOf('.');
                        int from = int.Parse(typeString.Substring(1, p - 1));
                        p = typeString.LastIndexOf('.');
                        int to = int.Parse(typeString.Substring(p + 1, typeString.Length - p - 2));

                        //blank range; initialize
                        if (ranges.Count == 0) {
                            // The first dimension yields one suffix per index, e.g. [0], [1], [2].
                            for (int i = from; i <= to; i++)
                                ranges.Add("[" + i.ToString() + "]");
                        } else {
                            // Each further dimension multiplies the suffixes, with the last index
                            // varying fastest: [0..1] then [1..2] gives [0][1], [0][2], [1][1],
                            // [1][2].
                            List<string> oldRanges = ranges;
                            ranges = new List<string>(oldRanges.Count * (to - from + 1));
                            foreach (string s in oldRanges)
                                for (int i = from; i <= to; i++)
                                    ranges.Add(s + "[" + i.ToString() + "]");
                        }
                    }

                    //read array type
                    if (type == LCOOS_VAREXP_ELEM_TYPE) {
                        // Element arrays become one variable per suffix, all with the array row's
                        // comment.
                        typeString = namesFile[typeCol];
                        int typeNr = int.Parse(namesFile[typeNrCol]);
                        int epNr = int.Parse(namesFile[epNrCol]);
                        int offset = int.Parse(namesFile[offsetCol]);
                        int size = int.Parse(namesFile[sizeCol]);
                        foreach (string range in ranges) {
                            curBlock.Variables.Add(new CXPAdvVar(curBlock, name + range, typeString, typeNr, epNr, offset, arrayComment));
                            // Elements are packed by size, e.g. offset 100 and size 4 give 100,
                            // 104, 108.
                            offset += size;
                        }
                        // The element-type row has been used, so the next iteration reads a new
                        // line. Any other kind after the ranges is not handled, and that row is
                        // passed over too.
                        bColProcessed = true;
                    } else if (type == LCOOS_VAREXP_STRUCT_TYPE) {
                        // Struct arrays parse the struct's members once into a template block that
                        // is not itself added to the tree.
                        int imageIndex = GetBlockImageIndex(type);
                        if (imageIndex >= 0) {
                            // The template takes the level of the struct row, so only rows deeper
                            // than that row become its members.
                            int arrayLevel = int.Parse(namesFile[levelCol]);
                            int size = int.Parse(namesFile[sizeCol]);

                            CXPAdvBlock complexArray = new CXPAdvBlock(curBlock, name, imageIndex);
                            bool bAtEnd = ParseBlock(namesFile, complexArray, arrayLevel, progress);
                            // ParseBlock stopped on a row it did not use, so the next iteration
                            // must process that row instead of reading on.
                            bColProcessed = false;

                            int offset = 0;
                            foreach (string range in ranges) {
                                // One copy is made per suffix, at offsets 0, size, 2*size and so
                                // on.
                                curBlock.Blocks.Add(complexArray.CreateCopy(curBlock, range, offset));
                                offset += size;
                            }

                            // The template reached the end of the file, so the whole parse ends
                            // after the copies have been added.
                            if (bAtEnd)
                                return true;
                        }
                    }
                } else if (type != LCOOS_VAREXP_DIRECT_TYPE) {//DIRECT is only rename, GV types are rare
                    int imageIndex = GetBlockImageIndex(type);
                    if (imageIndex >= 0) {
                        //recursive call
                        CXPAdvBlock childBlock = new CXPAdvBlock(curBlock, name, imageIndex);
                        curBlock.Blocks.Add(childBlock);
                        // The child reads rows deeper than this row's level. True means the end of
                        // the file and ends every level up to CreateAddressbook.
                        if (ParseBlock(namesFile, childBlock, level, progress))
                            return true;
                        // The child stopped on an unused row, which this loop must examine next.
                        bColProcessed = false; //blocks always end with a new block or empty line
                    }
                }
            }
            // Reached only when bAbort is set.
            return false;
        }

        /// <summary>
        /// Works bottom-up, so a block whose children are all empty is removed as well. Walking the
        /// list backwards keeps RemoveAt from shifting entries that have not been visited yet.
        /// </summary>
        private void RemoveEmptyBlocks(List<CXPAdvBlock> blocks) {
            if (blocks.Count == 0)
                return;

            for (int i = blocks.Count - 1; i >= 0; i--) {
                CXPAdvBlock block = blocks[i];
                RemoveEmptyBlocks(block.Blocks);
                if (block.Blocks.Count == 0 && block.Variables.Count == 0)
                    blocks.RemoveAt(i);
            }
        }

        /// <summary>
        /// The top-level block list is not reordered; only the contents of each block are sorted.
        /// </summary>
        private void Sort(CXPAdvResource res) {
            foreach (CXPAdvBlock block in res.Blocks)
                Sort(block);
        }

        /// <summary>
        /// Sorts variables and child blocks by naturalComparer, then recurses into each child.
        /// </summary>
        private void Sort(CXPAdvBlock block) {
            block.Variables.Sort(naturalComparer);
            if (block.Blocks.Count > 0) {
                block.Blocks.Sort(naturalComparer);
                foreach (CXPAdvBlock child in block.Blocks)
                    Sort(child);
            }
        }

        /// <summary>
        /// The block line carries the name, image index, variable count and child count, indented
        /// by level tabs. The counts tell a reader how many of the following lines belong to the
        /// block. Each variable line carries one more tab than its block.
        /// </summary>
        private void WriteBlock(CXPAdvBlock block, StreamWriter writer, int level) {
            string offset = new string('\t', level);
            writer.WriteLine("{0}{1}\t{2}\t{3}\t{4}", offset, block.Name, block.ImageIndex, block.Variables.Count, block.Blocks.Count);
            foreach (CXPAdvVar var in block.Variables)
                writer.WriteLine("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}", offset, var.Name, var.Datatype, var.TypeNr, var.EpNr, var.Offset, var.Description);
            foreach (CXPAdvBlock child in block.Blocks)
                WriteBlock(child, writer, level + 1);
        }
        #endregion

#region RFM

        /// <summary>
        /// Board type names accepted by IsRfmBoard, matched exactly and case-sensitively.
        /// </summary>
        static string[] SupportedRfm = { "VMICPCI-5565", "VMIPMC-5565", "VMIPCI-5565", "VMIPMC5579", "VMIPCI-5579" };

        /// <summary>
        /// Returns true if the board type is a supported RFM board
        /// </summary>
        public static bool IsRfmBoard(string boardType) {
            for (int i = 0; i < SupportedRfm.Length; i++)
                if (SupportedRfm[i] == boardType)
                    return true;
            return false;
        }

        /// <summary>
        /// Creates an RFM addressbook file
        /// </summary>
        /// <param name="rfm">The SIGRAPH RFM variables configuration</param>
        /// <param name="destFile">The destination file</param>
        /// <param name="mbrt">The mbrt class to use for getting data</param>
        /// <param name="dbVarList">A list of variable data</param>
        /// <param name="progress">Progress reporter interface</param>
        public void CreateRfmAddressbook(CXPAdvRfmVars rfm, string destFile, CMBRTCom mbrt, CDBVariablesList dbVarList, IXPAdvProgressReporter progress) {
            // Deleted before any query, so an abort leaves no destination file.
            if (File.Exists(destFile)) {
                File.Delete(destFile);
            }

            // Throws InvalidCastException if the parent is not a CXPAdvConfig.
            CXPAdvConfig config = (CXPAdvConfig)rfm.Parent;
            progress.StartPhase(Resources.LoadShmBlocks, 5);
            // Maps each board name (column 3) to the value in column 1, for rows whose column 4 is
            // 2. Only the first row for each board is kept.
            CQuery shmQuery = mbrt.GetCfgShmList(config.Id, config.Name);
            Dictionary<string, int> shmBlocks = new Dictionary<string, int>();
            while (shmQuery.Next()) {
                if (shmQuery.GetInt(4) == 2) { //at right side, not left side 2=LOON_SHMCFG_USE_SIMPLEX_PCI_RECV
                    string board = shmQuery.GetStr(3);
                    if (!shmBlocks.ContainsKey(board)) {
                        shmBlocks.Add(board, shmQuery.GetInt(1));
                    }
                }
            }
            if (bAbort)
                return;
            
            //for every variable, check if it is coming from this board
            progress.StartPhase(Resources.LoadGVars, 95);
            // Only global variables whose column 2 names a board found above get a block; that
            // board's value from column 1 sets the base offset.
            CQuery gvQuery = mbrt.GetGVList(config.Id, config.Name);
            while (gvQuery.Next()) {
                // Reports progress every 5 rows as a percentage of the query's row count.
                if (gvQuery.CurrentRow % 5 == 0) {
                    progress.UpdateProgress((int)(100.0 * gvQuery.CurrentRow / gvQuery.Count));
                }

                if (bAbort)
                    return;

                string inBoardString = gvQuery.GetStr(2);
                if (inBoardString.Length == 0) continue;
                int index;
                if (!shmBlocks.TryGetValue(inBoardString, out index)) continue;

                int inBoard = gvQuery.GetInt(0);

                // Only the first instance row is used; a variable without instance rows gets no
                // block.
                CQuery instQuery = mbrt.GetGVInstList(inBoard);
                if (!instQuery.Next()) continue; //no data
                string instName = instQuery.GetStr(0);
                CXPAdvRfmBlock rfmBlock = new CXPAdvRfmBlock(rfm, instName);
                rfm.Blocks.Add(rfmBlock);
                // Variables are laid out one after another from this base, e.g. a board value of 1
                // gives 2112 + 4096 = 6208.
                int offset = 2112 + index * 4096;

                CQuery dtQuery = mbrt.GetDTVarList(instQuery.GetStr(4), instName);
                while (dtQuery.Next()) {
                    string varName = dtQuery.GetStr(1);
                    string varType = dtQuery.GetStr(5);
                    string[] data = dbVarList.GetUnitAndDescription(varName);
                    // The size comes from the known type table. Otherwise it comes from element 3
                    // of GetDataType, or defaults to 4 when that array has three or fewer
                    // elements.
                    CXPactDataType type = CXPactDataType.GetDatatype(varType);
                    if (type == null) {
                        Array a = mbrt.GetDataType(varType);
                        if (a.Length > 3)
                            type = new CXPactDataType(varType, (int)a.GetValue(3));
                        else
                            type = new CXPactDataType(varType, 4);
                    }

                    // An empty range means a single variable. Otherwise "[1..3]" gives name[1],
                    // name[2], name[3], each type.Size apart. A missing from part falls back to 0.
                    string range = dtQuery.GetStr(4);
                    if (range.Length == 0) {
                        rfmBlock.Variables.Add(new CXPAdvRfmVar(rfmBlock, varName, varType, data[0], data[1], offset));
                        offset += type.Size;
                    } else {
                        int p = range.IndexOf('.');
                        int pLast = range.LastIndexOf('.');
                        int from = 0, to = 0;
                        if (p > 1)
                            from = int.Parse(range.Substring(1, p - 1));
                        if (pLast > 0 && pLast < range.Length)
                            to = int.Parse(range.Substring(pLast + 1, range.Length - 2 - pLast));
                        for (int i = from; i <= to; i++) {
                            rfmBlock.Variables.Add(new CXPAdvRfmVar(rfmBlock, string.Format("{0}[{1}]", varName, i.ToString()),
                                varType, data[0], data[1], offset));
                            offset += type.Size;
                        }
                    }
                }
            }

            //sort
            Sort(rfm);

            //save file
            string dir = Path.GetDirectoryName(destFile);
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
            using (StreamWriter writer = new StreamWriter(destFile, false, Encoding.GetEncoding(1252))) {
                writer.WriteLine("Author:\tX-Pact advanced addressbook builder v" + GetType().Assembly.GetName().Version.ToString(3));
                writer.WriteLine("Created:\t" + rfm.LastModifiedTime.ToString());
                writer.WriteLine("Project:\t" + config.Project.ProjectPath);
                writer.WriteLine("Configuration:\t" + config.Name);
                writer.WriteLine("NrBlocks:\t" + rfm.Blocks.Count.ToString());
                writer.WriteLine();
                foreach (CXPAdvRfmBlock block in rfm.Blocks)
                    WriteBlock(block, writer);
            }
        }

        /// <summary>
        /// One line with the block name and variable count, then one tab-led line per variable with
        /// the offset last.
        /// </summary>
        private void WriteBlock(CXPAdvRfmBlock block, StreamWriter writer) {
            writer.WriteLine("{0}\t{1}", block.Name, block.Variables.Count);
            foreach (CXPAdvRfmVar var in block.Variables)
                writer.WriteLine("\t{0}\t{1}\t{2}\t{3}\t{4}", var.Name, var.Datatype, var.Unit, var.Description, var.RfmOffset);
        }

        /// <summary>
        /// Uses the default ordering of the block and variable types, not naturalComparer.
        /// </summary>
        private void Sort(CXPAdvRfmVars vars) {
            vars.Blocks.Sort();
            foreach (CXPAdvRfmBlock block in vars.Blocks)
                block.Variables.Sort();
        }
#endregion
    }

    /// <summary>
    /// Class to pass on variable name, description and unit name for each variable
    /// </summary>
    internal class CDBVariablesList : Dictionary<string, string[]>
    {
        /// <summary>
        /// Returned for unknown names, so callers can read [0] and [1] without checking for null.
        /// </summary>
        string[] empty = new string[2] { "", "" };
        /// <summary>
        /// Creates a new variable list and reads data from project database
        /// </summary>
        public CDBVariablesList(CMBRTCom mbrt) {
            // Stores unit (column 3) and trimmed description (column 14) for each variable name;
            // Dictionary.Add throws on a duplicate name.
            CQuery queryVar = mbrt.GetVariableList();
            while (queryVar.Next()) {
                string varName = queryVar.GetStr(0);
                string unit = queryVar.GetStr(3);
                string descr = queryVar.GetStr(14).Trim();
                Add(varName, new string[2] { unit, descr });
            }
        }

        /// <summary>
        /// Returns 2-element array, unit in first index, variable description in second index of the variable
        /// </summary>
        public string[] GetUnitAndDescription(string varName) {
            string[] res;
            if (TryGetValue(varName, out res))
                return res;
            return empty;
        }
    }
}
