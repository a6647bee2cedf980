using System;
using System.Globalization;

namespace qualelia
{
	/// <summary>
	/// Identifies a signal: module number, signal number, analog or digital, and for a bit of a
	/// word signal (sub signal) the bit number and whether the word is digital.
	/// The compact number packs these fields (high to low): assigned flag (bit 48), module (16 bits),
	/// digital (1), signal (20), sub signal flag (1), parent digital (1), sub signal number (9).
	/// A compact number of 0 is unassigned. Text form: "module:signal" (analog) or "module.signal"
	/// (digital); a sub signal appends ".bit" (digital) or ":bit" (analog); any other compact
	/// number is written as its decimal value.
	/// </summary>
	[Serializable]
	public struct SignalId : IComparable
	{
		private const int SubShift = 0;
		private const int ParentDigitalShift = 9;
		private const int IsSubShift = 10;
		private const int SignalShift = 11;
		private const int DigitalShift = 31;
		private const int ModuleShift = 32;
		private const int AssignedShift = 48;
		private const ulong SubMask = 0x1FF;
		private const ulong SignalMask = 0xFFFFF;
		private const ulong ModuleMask = 0xFFFF;

		public static readonly SignalId Unassigned = new SignalId(0UL);

		private ulong compactNr;

		public SignalId(ulong compactNr)
		{
			this.compactNr = compactNr;
		}

		public SignalId(int module, int signal, bool digital)
		{
			compactNr = (1UL << AssignedShift)
				| (((uint)module & ModuleMask) << ModuleShift)
				| ((digital ? 1UL : 0UL) << DigitalShift)
				| (((uint)signal & SignalMask) << SignalShift);
		}

		public ulong CompactNr
		{
			get { return compactNr; }
			set { compactNr = value; }
		}

		public uint ModuleNr
		{
			get { return (uint)((compactNr >> ModuleShift) & ModuleMask); }
			set { SetField(ModuleShift, ModuleMask, value); }
		}

		public uint SignalNr
		{
			get { return (uint)((compactNr >> SignalShift) & SignalMask); }
			set { SetField(SignalShift, SignalMask, value); }
		}

		public uint SubSignalNr
		{
			get { return (uint)((compactNr >> SubShift) & SubMask); }
			set { SetField(SubShift, SubMask, value); }
		}

		public bool Digital
		{
			get { return ((compactNr >> DigitalShift) & 1) != 0; }
			set { SetField(DigitalShift, 1, value ? 1u : 0u); }
		}

		/// <summary>Setting it keeps the current Digital as the parent's kind.</summary>
		public bool IsSubSignal
		{
			get { return ((compactNr >> IsSubShift) & 1) != 0; }
			set
			{
				if (value && !IsSubSignal)
					SetField(ParentDigitalShift, 1, Digital ? 1u : 0u);
				SetField(IsSubShift, 1, value ? 1u : 0u);
			}
		}

		/// <summary>Whether the signal (for a sub signal: its word signal) is digital.</summary>
		public bool ParentDigital
		{
			get { return IsSubSignal ? ((compactNr >> ParentDigitalShift) & 1) != 0 : Digital; }
		}

		private void SetField(int shift, ulong mask, uint value)
		{
			compactNr = (compactNr & ~(mask << shift)) | ((value & mask) << shift) | (1UL << AssignedShift);
		}

		private bool IsCanonical
		{
			get { return (compactNr >> (AssignedShift + 1)) == 0 && (compactNr & (1UL << AssignedShift)) != 0; }
		}

		public override string ToString()
		{
			if (!IsCanonical)
				return compactNr.ToString(CultureInfo.InvariantCulture);
			string text = ModuleNr.ToString(CultureInfo.InvariantCulture) + (ParentDigital ? "." : ":") + SignalNr.ToString(CultureInfo.InvariantCulture);
			if (IsSubSignal)
				text += (Digital ? "." : ":") + SubSignalNr.ToString(CultureInfo.InvariantCulture);
			return text;
		}

		/// <summary>Parses the text form; invalid text gives Unassigned.</summary>
		public static SignalId Parse(string text)
		{
			bool valid;
			return Parse(text, out valid, false);
		}

		public static SignalId Parse(string text, out bool valid)
		{
			return Parse(text, out valid, false);
		}

		/// <param name="allowBrackets">Also accept the form in square brackets, e.g. "[1:5]".</param>
		public static SignalId Parse(string text, out bool valid, bool allowBrackets)
		{
			valid = false;
			if (text == null)
				return Unassigned;
			text = text.Trim();
			if (allowBrackets && text.Length > 1 && text[0] == '[' && text[text.Length - 1] == ']')
				text = text.Substring(1, text.Length - 2).Trim();
			if (text.Length == 0)
				return Unassigned;
			ulong compact;
			if (text.IndexOfAny(new char[] { ':', '.' }) < 0)
			{
				if (!ulong.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out compact))
					return Unassigned;
				valid = true;
				return new SignalId(compact);
			}
			int sep1 = text.IndexOfAny(new char[] { ':', '.' });
			int sep2 = text.IndexOfAny(new char[] { ':', '.' }, sep1 + 1);
			string[] parts = sep2 < 0
				? new string[] { text.Substring(0, sep1), text.Substring(sep1 + 1) }
				: new string[] { text.Substring(0, sep1), text.Substring(sep1 + 1, sep2 - sep1 - 1), text.Substring(sep2 + 1) };
			uint module, signal, sub = 0;
			if (!uint.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out module) || module > ModuleMask
				|| !uint.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out signal) || signal > SignalMask)
				return Unassigned;
			if (parts.Length == 3 && (!uint.TryParse(parts[2], NumberStyles.None, CultureInfo.InvariantCulture, out sub) || sub > SubMask))
				return Unassigned;
			SignalId id = new SignalId((int)module, (int)signal, text[sep1] == '.');
			if (parts.Length == 3)
			{
				id.IsSubSignal = true;
				id.SubSignalNr = sub;
				id.Digital = text[sep2] == '.';
			}
			valid = true;
			return id;
		}

		public int CompareTo(SignalId other)
		{
			return compactNr.CompareTo(other.compactNr);
		}

		int IComparable.CompareTo(object obj)
		{
			return CompareTo((SignalId)obj);
		}

		public override bool Equals(object obj)
		{
			return obj is SignalId && ((SignalId)obj).compactNr == compactNr;
		}

		public override int GetHashCode()
		{
			return compactNr.GetHashCode();
		}

		public static bool operator ==(SignalId a, SignalId b)
		{
			return a.compactNr == b.compactNr;
		}

		public static bool operator !=(SignalId a, SignalId b)
		{
			return a.compactNr != b.compactNr;
		}
	}
}
