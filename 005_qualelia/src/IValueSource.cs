/*
 * Contract that returns an integer for a boolean argument marshalled as one byte.
 */
using System.Runtime.InteropServices;

public interface IValueSource
{
    int GetValue([MarshalAs(UnmanagedType.U1)] bool flag);
}
