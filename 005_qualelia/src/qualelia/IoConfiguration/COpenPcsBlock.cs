/*
 * Builds a tree of blocks and variables, either empty or by reading consecutive lines of a
 * CAddressBook. The reading constructor takes its name, image index and child counts from the
 * current line at a given column. It then advances one non-empty line for each variable, and
 * recurses for each child block at the next column. The book is therefore consumed depth-first and
 * must be positioned on the block's own line on entry.
 */
namespace qualelia.IoConfiguration
{
    using System.Collections.Generic;

    public class COpenPcsBlock : COpenPcsSymbolObject
    {
        public int ImageIndex;
        public List<COpenPcsBlock> Blocks;
        public List<COpenPcsVar> Variables;

        internal COpenPcsBlock(CSymbolObject parent, CAddressBook addressBook, int column) : base(parent, addressBook[column])
        {
            int blockIndex;
            int variableIndex;
            string variableName = null;
            this.ImageIndex = int.Parse(addressBook[column + 1]);
            // The parsed counts become list capacities, and the loops below run up to Capacity, so
            // these two cells decide how many lines are read.
            this.Variables = new List<COpenPcsVar>(int.Parse(addressBook[column + 2]));
            this.Blocks = new List<COpenPcsBlock>(int.Parse(addressBook[column + 3]));
            int variableCount = this.Variables.Capacity;
            variableIndex = 0;
            while (variableIndex < variableCount)
            {
                addressBook.NextNonEmptyLine();
                variableName = addressBook[column + 1];
                int result = 0;
                // A non-numeric type cell leaves result at 0, which FromVarType maps to UNDEFINED.
                int.TryParse(addressBook[column + 2], out result);
                this.Variables.Add(new COpenPcsVar(this, variableName, result));
                variableIndex++;
            }
            blockIndex = 0;
            while (blockIndex < this.Blocks.Capacity)
            {
                addressBook.NextNonEmptyLine();
                // Each child block reads its fields one column further right, so nesting depth
                // follows the column offset.
                this.Blocks.Add(new COpenPcsBlock(this, addressBook, column + 1));
                blockIndex++;
            }
        }

        public COpenPcsBlock(CSymbolObject parent, string name, int imageIndex) : base(parent, name)
        {
            this.ImageIndex = imageIndex;
            this.Blocks = new List<COpenPcsBlock>();
            this.Variables = new List<COpenPcsVar>();
        }
    }
}
