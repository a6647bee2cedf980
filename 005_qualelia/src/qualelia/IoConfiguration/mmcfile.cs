/*
 * Builds a tree of symbols from tabular header rows read through CAddressBook, with one row per
 * symbol and a depth column that nests each row under the preceding shallower row. Each MmcSymbol
 * constructor parses its own row and then recursively takes in the following deeper rows as
 * children. It leaves the reader on the first row that belongs to a sibling or an ancestor. The
 * index set on each level then drives both the dotted full name and the absolute address.
 * FindByName binary-searches a child list by name, and COpenPcsSymbolObject builds dotted names
 * with no index.
 */
using System;
using System.Collections.Generic;

namespace qualelia.IoConfiguration
{
    /// <summary>
    /// Symbol informations
    /// </summary>
    public class MmcSymbol : CSymbolObject
    {
        #region private fields

        /// <summary>
        /// Child symbols
        /// </summary>
        protected List<MmcSymbol> children;

        /// <summary>
        /// data type
        /// </summary>
        protected byte type = 0;

        /// <summary>
        /// dimension of the symbol
        /// </summary>
        protected int dimension = 0;

        /// <summary>
        /// index inside dimension
        /// </summary>
        protected int index = 0;

        /// <summary>
        /// physical address
        /// </summary>
        protected int address = 0;

        /// <summary>
        /// size string count
        /// </summary>
        protected int size =0;

        #endregion


        /// <summary>
        /// Construktor for CAddressbook
        /// </summary>
        /// <param name="parent">parent of the symbol</param>
        /// <param name="header">header symbol</param>
        public MmcSymbol(MmcSymbol parent, CAddressBook header)
            : base(parent, header[0])
        {
            // get the dimension
            dimension = Math.Max(1, int.Parse(header[2]));

            // get the size
            size = Math.Max(0, int.Parse(header[3]));

            // get the address
            address = int.Parse(header[5], System.Globalization.NumberStyles.HexNumber);

            // get the type ...
            type = (byte)int.Parse(header[4], System.Globalization.NumberStyles.HexNumber);

            // Raw type codes are folded into the signal type range: any code with bit 0x20 set
            // becomes 7, and other codes above 0x10 lose 0x10, so "23" hex becomes 7 and "12" hex
            // becomes 2.
            if ((type & 0x20) == 0x20)
                type = 7;
            else if (type > 0x10)
                type = (byte)(type - 0x10);

            // Codes that still fall outside SignalTypes.Types become 0, so the stored type always
            // indexes that table.
            if (type >= SignalTypes.Types.Length)
                type = 0;

            // Column 1 holds the nesting depth; rows that follow with a greater depth belong under
            // this symbol.
            int depth = int.Parse(header[1]);
            // check if children exists
            if (header.NextNonEmptyLine())
            {
                // Each deeper row is a child whose constructor reads that row and all of its own
                // descendants, so when it returns the reader sits on the next row to compare. A
                // row at this depth or shallower ends the loop and is left for the caller.
                int newDepth = int.Parse(header[1]);
                while (newDepth > depth)
                {
                    // begin to get children symbols
                    if (children == null)
                        children = new List<MmcSymbol>();
                    children.Add(new MmcSymbol(this, header));
                    // At end of input the loop stops without reading column 1 again.
                    if (header.IsEof) break;
                    newDepth = int.Parse(header[1]);
                }

                // sort by name
                if (children != null)
                    children.Sort();
            }
        }

        

        /// <summary>
        /// Construktor for MMCRoot
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="symName"></param>
        public MmcSymbol(MmcSymbol parent, string symName)
            : base(parent, symName)
        {
        }

        /// <summary>
        /// Gets the child symbols
        /// </summary>
        public List<MmcSymbol> Children { get { return children; } }

        /// <summary>
        /// Gets the data type
        /// </summary>
        public byte Type { get { return type; } }



        /// <summary>
        /// Gets the dimension of the Symbol
        /// </summary>
        public int Dimension { get { return dimension; } }

        /// <summary>
        /// Gets the physical Address
        /// </summary>
        public int Address { get { return address; } }

        /// <summary>
        /// Gets the size (Byte string length)
        /// </summary>
        public int Size { get { return size; } }

        /// <summary>
        /// Gets / Sets the dimension index 
        /// </summary>
        public int Index
        {
            get
            {
                return index;
            }
            set
            {
                // Clamps to 0..dimension-1; a symbol made by the name-only constructor has
                // dimension 0, so its index always stays 0.
                index = Math.Max(0, Math.Min(dimension - 1, value));
            }
        }

        /// <summary>
        /// Returns the address with index extension
        /// </summary>
        /// <returns></returns>
        public int GetAbsoluteAddress()
        {
            // Adds index times size for this symbol and for each MmcSymbol ancestor to this
            // symbol's own address. For example, address 0x100 with own index 1 and size 4, under
            // a parent with index 2 and size 16, gives 0x124. The walk stops at the first parent
            // that is not an MmcSymbol.
            MmcSymbol s = null;
            int extender = 0;
            s = this;
            while (s != null)
            {
                extender += s.index * s.size;
                s = s.parent as MmcSymbol;
            }
            return address + extender;
        }


        /// <summary>
        /// return a full symbol name with index extension
        /// </summary>
        /// <returns></returns>
        public override string GetFullSymbolName()
        {
            string self = null;
            string result; 
            string parentPart = null;
            self = Name;
            // Only arrays get an index suffix, so child Pos under parent Axis with dimension 4 and
            // index 2 gives Axis[2].Pos.
            if (dimension > 1)
                self += "[" + index.ToString() + "]";
            // A parent whose full name is empty adds no leading dot.
            if (parent != null)
            {
                parentPart = parent.GetFullSymbolName();
                if (parentPart.Length > 0)
                    result = String.Format("{0}.{1}", parent.GetFullSymbolName(), self);
                else
                    result = self;
                
            }
            else
                result = self;

            return result;
        }

        /// <summary>
        /// Helper to find a symbol inside a sorted symbol list by name
        /// </summary>
        /// <param name="symbols"></param>
        /// <param name="symbolName"></param>
        /// <returns></returns>
        public static MmcSymbol FindByName(List<MmcSymbol> symbols, string symbolName)
        {
            // Case-insensitive binary search, so the list must be ordered by that same comparison;
            // returns null for an empty list or a missing name.
            if (symbols.Count == 0) return null;
            int l = 0;
            int a = 0, z = symbols.Count - 1;
            do
            {
                // a and z bound the remaining range, and each miss moves one bound past the middle
                // until they cross.
                l = (a + z) / 2;
                int result = String.Compare(symbolName, symbols[l].Name, true);
                if (result == 0)
                    return symbols[l];
                if (result < 0)
                    z = l - 1;
                else
                    a = l + 1;
            } while (a <= z);
            return null;
        }
    }

   

    /// <summary>
    /// Symbol whose full name joins the parent's full name and its own name with a dot, with no
    /// index suffix, and with the dot even when the parent's full name is empty.
    /// </summary>
    public class COpenPcsSymbolObject : CSymbolObject
    {
        public COpenPcsSymbolObject(CSymbolObject parent, string symName)
            : base(parent, symName)
        {
        }

        /// <summary>
        /// Reads and writes the inherited name field directly.
        /// </summary>
        public override string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        /// <summary>
        /// return a full symbol name with index extension
        /// </summary>
        /// <returns></returns>
        public override string GetFullSymbolName()
        {
            string result;
            if (parent != null)
                result = parent.GetFullSymbolName() + "." + Name;
            else
                result = Name;

            return result;
        }
    }
    
}
