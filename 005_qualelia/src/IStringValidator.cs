/*
 * Contract that checks one string and returns a one-byte marshalled bool.
 */
using System.Runtime;
using System.Runtime.InteropServices;

public interface IStringValidator
{
    [return: MarshalAs(UnmanagedType.U1)]
    bool Validate(string value);
}
