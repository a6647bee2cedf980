/*
 * Exposes the symbol's name as a read-write property and builds its dotted full path by prefixing
 * the parent's full name.
 */
using System.Linq;

namespace qualelia.IoConfiguration
{
    /// <summary>
    /// Represents a Ethercat symbol (from a short name or full path name)
    /// </summary>
    public class CEthercatSymbolObject : CSymbolObject
    {
        // Constructors ********************************************************************
        public CEthercatSymbolObject(CSymbolObject gh, string ip)
            : base(gh, ip)
        {
        }

        // attributes
        /// <summary>The name of the symbol/item.</summary> 
        public override string Name
        {
            get
            {
                return name;
            }
            set
            {
                // The full path is rebuilt from Name on every call, so setting it changes
                // GetFullSymbolName's result at once.
                name = value;
            }
        }

        //methods - interface
        public override string GetFullSymbolName()
        {
            // With a parent whose full name is Slave1, a symbol named Input gives Slave1.Input; a
            // symbol without a parent returns only its Name.
            if (parent != null)
                return parent.GetFullSymbolName() + "." + Name;
            else
                return Name;
        }
    }
}
