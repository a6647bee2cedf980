/*
 * Contract that answers, for each ModuleBase, whether an apply or a revert may proceed; both
 * answers marshal as one-byte bools.
 */
using System.Runtime;
using System.Runtime.InteropServices;

public interface IValidationRules
{
    [return: MarshalAs(UnmanagedType.U1)]
    bool CanApply(ModuleBase module);

    [return: MarshalAs(UnmanagedType.U1)]
    bool CanRevert(ModuleBase module);
}
