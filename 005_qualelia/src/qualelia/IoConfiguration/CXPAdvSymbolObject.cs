/*
 * Stores the symbol's name directly in the inherited field, and builds the full name by recursing
 * up the parent chain.
 */
using qualelia;
using qualelia.Utility;

namespace qualelia.IoConfiguration
{
    [System.Reflection.Obfuscation]
    public class CXPAdvSymbolObject : CSymbolObject
    {
        public CXPAdvSymbolObject(CSymbolObject parentSymbol, string name) : base(parentSymbol, name)
        {
        }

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

        public override string GetFullSymbolName()
        {
            // Recursion stops at a symbol with no parent, so a child "b" under root "a" yields
            // "a.b".
            if (parent != null)
                return parent.GetFullSymbolName() + "." + Name;
            else
                return Name;
        }
    }
}
