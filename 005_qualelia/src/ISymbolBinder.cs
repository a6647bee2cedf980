/*
 * Extends IBindingBase with binding an MmcSymbol under a given name.
 */
using qualelia.IoConfiguration;
using System.Runtime;
using System.Runtime.CompilerServices;

public interface ISymbolBinder : IBindingBase
{
    void Bind(MmcSymbol symbol, string name);
}
