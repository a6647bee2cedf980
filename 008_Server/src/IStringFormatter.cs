/*
 * Contract for appending a formatted value to a StringBuilder from a read position.
 */
using System.Runtime.InteropServices;
using System.Text;

internal interface IStringFormatter
{
	void AppendValue(StringBuilder result_sb, long current_file_read_pos, [MarshalAs(UnmanagedType.U1)] bool ret_last_value);
}
