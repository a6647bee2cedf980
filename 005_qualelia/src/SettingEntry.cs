/*
 * Holds one named setting that is either a number or a string, with its current and default values
 * and an optional byte array. The constructors set up one kind or the other, and the `numeric`
 * flag decides what the equality operators compare. Entries sort by name alone, but equality also
 * checks the value.
 */
using System;
using System.Runtime.InteropServices;

[Serializable]
public class SettingEntry : IComparable<SettingEntry>
{
	#region members

	public String			name;		// key
	public bool				numeric;	// 0: string is important, 1: value is important
	public string			str;
	public string			defaultStr;
	public int				value;
	public int				defaultValue;
	public byte[]			data;
	#endregion

	#region functions

	/// <summary>
	/// Copies every field. The `data` array reference is shared with `other`, so both entries point
	/// to the same bytes.
	/// </summary>
	public SettingEntry(SettingEntry other)
	{
		this.name = other.name;
		this.numeric = other.numeric;
		this.str = other.str;
		this.defaultStr = other.defaultStr;
		this.value = other.value;
		this.defaultValue = other.defaultValue;
		this.data = other.data;
	}

	public SettingEntry(string name, string defaultStr, byte[] data)
	{
		this.name = name;
		this.numeric = false;
		this.str = defaultStr;
		this.defaultStr = defaultStr;
		this.value = 0;
		this.defaultValue = 0;
		this.data = data;
	}

	/// <summary>
	/// Values above int.MaxValue become negative in an unchecked cast. `data` stays null in this
	/// constructor.
	/// </summary>
	public SettingEntry(string name, UInt32 defaultValue)
	{
		this.name = name;
		this.numeric = true;
		this.str = String.Empty;
		this.defaultStr = String.Empty;
		this.value = (int)defaultValue;
		this.defaultValue = (int)defaultValue;
	}

	/// <summary>
	/// Same as the three-argument string constructor except that `data` stays null.
	/// </summary>
	public SettingEntry(string name, string defaultStr)
	{
		this.name = name;
		this.numeric = false;
		this.str = defaultStr;
		this.defaultStr = defaultStr;
		this.value = 0;
		this.defaultValue = 0;
	}

	/// <summary>
	/// Orders by `name` only, so two entries with the same name but different values compare as 0.
	/// </summary>
	public virtual int CompareTo(SettingEntry key)
	{
		return name.CompareTo(key.name);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public static bool operator==(SettingEntry lhs, SettingEntry rhs)
	{
		bool retValue = false;

		// Two nulls are equal; exactly one null is unequal.
		if (Object.Equals(lhs, null) || Object.Equals(rhs, null))
		{
			// one or two null objects
			retValue = Object.Equals(lhs, null) == Object.Equals(rhs, null);
		}
		else if (lhs.name.Equals(rhs.name))
		{
			// Only `lhs.numeric` chooses the comparison. Entries with different names are never
			// equal.
			if (lhs.numeric)
				retValue = lhs.value == rhs.value;
			else
				retValue = lhs.str.Equals(rhs.str);
		}

		return retValue;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public static bool operator!=(SettingEntry lhs, SettingEntry rhs)
	{
		bool retValue = true;

		// Mirrors operator== case by case. Different names give true.
		if (Object.Equals(lhs, null) || Object.Equals(rhs, null))
		{
			// one or two null objects
			retValue = Object.Equals(lhs, null) != Object.Equals(rhs, null);
		}
		else if (lhs.name.Equals(rhs.name))
		{
			if (lhs.numeric)
				retValue = lhs.value != rhs.value;
			else
				retValue = !lhs.str.Equals(rhs.str);
		}

		return retValue;
	}

	#endregion functions
}
