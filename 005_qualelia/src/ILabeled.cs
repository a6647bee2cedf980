/*
 * Contract exposing a read-only connector name string.
 */
using System.Runtime;
using System.Runtime.CompilerServices;

public interface ILabeled
{
    string ConnectorName { get; }
}
