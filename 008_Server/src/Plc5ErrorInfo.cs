/*
 * Holds an error's code, offset, size, label, native data pointer, flags and status; GetErrorText
 * maps a code to localized text.
 */
using System;

public unsafe class Plc5ErrorInfo
{
	public Plc5ErrorInfo(int code, int offset, int size, string label)
	{
		Code = code;
		Offset = offset;
		Size = size;
		Label = label;
	}

	public int Code;
	public int Offset;
	public int Size;
	public String Label;

	public sbyte* Data;
	public int Flags;
	public int Status;

	public static string GetErrorText(int errorCode)
	{
		string text = null;
		if (ResourceText.TryGetString("Plc5ErrorCode" + errorCode, ref text))
		{
			return text;
		}

		// Codes with no resource entry are shown as four hex digits, e.g. 26 becomes 001A.
		return ResourceText.GetFormatted1("Plc5ErrorCodeUnknown", errorCode.ToString("X4"));
	}
}
