/*
 * Flags enum for symbol state in which Configured and Active can combine, and Disabled is zero.
 */
using System;

[Flags]
public enum SymbolStatus
{
    Active = 2,
    Configured = 1,
    Disabled = 0
}
