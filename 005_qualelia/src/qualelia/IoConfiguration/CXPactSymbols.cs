/*
 * Builds a three-level symbol tree of category, global and variable, either from address book
 * records or from given values. The record constructors read fields of the current line by segment
 * index. A global then advances the book one line per declared variable, so the book must sit on
 * the global's line, followed by exactly that many variable lines. Full names join the levels with
 * dots, as category.global.variable, and a variable takes its shared-memory block and driver ids
 * from its parent global.
 */
using System;
using System.Collections.Generic;

namespace qualelia.IoConfiguration
{
    public class CXPactSymCategory : CSymbolObject
    {
        public List<CXPactSymGlobal> Globals;

        public bool IsRfm;

        internal CXPactSymCategory(string id, int nr, bool isRfm)
            : base(null, id)
        {
            // nr only sets the initial capacity; the list starts empty and is filled by the
            // caller.
            Globals = new List<CXPactSymGlobal>(nr);
            IsRfm = isRfm;
        }

        public CXPactSymCategory(string id, bool isRfm)
            : base(null, id)
        {
            Globals = new List<CXPactSymGlobal>();
            IsRfm = isRfm;
        }

        public override string GetFullSymbolName()
        {
            return Name;
        }
    }

    public class CXPactSymGlobal : CSymbolObject
    {
        /// <summary>
        /// ID of Shared Memory
        /// </summary>
        public int SHMBlockId;
        /// <summary>
        /// ID of driver
        /// </summary>
        public int DriverId;

        /// <summary>
        /// list of variables in this global
        /// </summary>
        public List<CXPactSymVar> Variables;

        /// <summary>
        /// Segment 5 gives the count of variable lines, and NextLine runs before each one, so
        /// afterwards the book sits on the last variable line. A non-numeric field makes
        /// Int32.Parse throw a FormatException.
        /// </summary>
        internal CXPactSymGlobal(CSymbolObject cat, CAddressBook book)
            : base(cat, book[2])
        {
            this.SHMBlockId = Int32.Parse(book[3]);
            this.DriverId = Int32.Parse(book[4]);

            int curVar = Int32.Parse(book[5]);
            Variables = new List<CXPactSymVar>(curVar);

            for (int i = 0; i < curVar; i++)
            {
                // proceed to record
                book.NextLine();
                Variables.Add(new CXPactSymVar(this, book));
            }
        }

        public CXPactSymGlobal(CSymbolObject category, string name, int shmBlock, int driver)
            : base(category, name)
        {
            SHMBlockId = shmBlock;
            DriverId = driver;
            Variables = new List<CXPactSymVar>();
        }


        public override string GetFullSymbolName()
        {
            return String.Format("{0}.{1}", parent.GetFullSymbolName(), Name);
        }
    }

    /// <summary>
    /// Symbol for a variable inside a context
    /// </summary>
    public class CXPactSymVar : CSymbolObject
    {
        public string Unit;
        public string Description;
        public int ArrayIndex;
        public string Datatype;
        public int RfmOffset;

        /// <summary>
        /// The eighth segment is optional; a line of only seven segments gets RfmOffset -1, which
        /// IsRfm reports as false.
        /// </summary>
        internal CXPactSymVar(CSymbolObject global, CAddressBook book)
            : base(global, book[2])
        {
            this.Unit = book[3];
            this.Description = book[4];
            this.ArrayIndex = Int32.Parse(book[5]);
            this.Datatype = book[6];
            if (book.NrSegments > 7)
                RfmOffset = Int32.Parse(book[7]);
            else
                RfmOffset = -1;
        }

        public CXPactSymVar(CSymbolObject global, string name, string unit, string description, int index, string datatype, int rfmOffset)
            : base(global, name)
        {
            this.Unit = unit;
            this.Description = description;
            this.ArrayIndex = index;
            this.Datatype = datatype;
            this.RfmOffset = rfmOffset;
        }

        public int SHMBlockId
        {
            get
            {
                // The cast throws an InvalidCastException if the parent is not a CXPactSymGlobal.
                return ((CXPactSymGlobal)this.parent).SHMBlockId;
            }
        }

        public int DriverId
        {
            get
            {
                return ((CXPactSymGlobal)this.parent).DriverId;
            }
        }

        public bool IsDigital
        {
            get
            {
                // The compare is exact and case-sensitive, so a type of "bool" does not count as
                // digital.
                return (this.Datatype == "BOOL");
            }
        }

        public bool IsRfm
        {
            get
            {
                return (this.RfmOffset >= 0);
            }
        }

        public override string GetFullSymbolName()
        {
            return String.Format("{0}.{1}", parent.GetFullSymbolName(), Name);
        }
    }
}
