/*
 * Converts values to and from text held in child XML elements, formatting every number with the
 * invariant culture so a file reads the same under any locale. The writers either add to a DOM
 * tree, returning the new element so the list writers can nest Item children under it, or go
 * straight to an XmlWriter. Both use the same text formats, so the LoadElement methods read either
 * output. Each reader goes through Text, which returns null for a null node or an absent child.
 * Only that null selects the default; a present but malformed element makes the Parse call throw.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Xml;

namespace qualelia.Utility
{
	/// <summary>
	/// Writes values as child elements (text content, invariant culture) and reads them back;
	/// a missing element gives the default.
	/// </summary>
	public static class XmlHelper
	{
		/// <summary>
		/// Shared by every numeric writer and reader here, so assigning another format changes both
		/// directions at once and must match between writing and reading a file.
		/// </summary>
		public static NumberFormatInfo numberFormat = NumberFormatInfo.InvariantInfo;

		#region AddElement (XmlNode)

		public static XmlElement AddElement(XmlNode parent, string name, string value)
		{
			// A document node has no OwnerDocument, so when the parent is the document itself it
			// must create the element. A document accepts only one root element, so a second call
			// on it fails.
			XmlDocument doc = parent as XmlDocument;
			XmlElement element = (doc != null ? doc : parent.OwnerDocument).CreateElement(name);
			// A null string is stored as an empty element, which reads back as "" rather than as
			// the caller's default.
			element.InnerText = value == null ? "" : value;
			parent.AppendChild(element);
			return element;
		}

		public static XmlElement AddElement(XmlNode parent, string name, bool value)
		{
			// bool.ToString writes "True" or "False", which bool.Parse in LoadElementBool reads
			// back.
			return AddElement(parent, name, value.ToString());
		}

		public static XmlElement AddElement(XmlNode parent, string name, int value)
		{
			return AddElement(parent, name, value.ToString(numberFormat));
		}

		public static XmlElement AddElement(XmlNode parent, string name, uint value)
		{
			return AddElement(parent, name, value.ToString(numberFormat));
		}

		public static XmlElement AddElement(XmlNode parent, string name, long value)
		{
			return AddElement(parent, name, value.ToString(numberFormat));
		}

		public static XmlElement AddElement(XmlNode parent, string name, ulong value)
		{
			return AddElement(parent, name, value.ToString(numberFormat));
		}

		public static XmlElement AddElement(XmlNode parent, string name, double value)
		{
			// The "R" round-trip format keeps enough digits for double.Parse to give back the
			// identical value; small or large values come out in exponent form such as "1E-05".
			return AddElement(parent, name, value.ToString("R", numberFormat));
		}

		public static XmlElement AddElement(XmlNode parent, string name, TimeSpan value)
		{
			// Stored as a tick count of 100 ns units, so 1.5 seconds is written as 15000000.
			return AddElement(parent, name, value.Ticks.ToString(numberFormat));
		}

		public static XmlElement AddElement(XmlNode parent, string name, byte[] value)
		{
			// A null array is written as an empty element; reading that back gives a zero-length
			// array, not null.
			return AddElement(parent, name, value == null ? "" : Convert.ToBase64String(value));
		}

		public static XmlElement AddElement(XmlNode parent, string name, Rectangle value)
		{
			// Written as "X,Y,Width,Height", for example "10,20,300,200"; LoadElementRectangle
			// splits on the commas in that order.
			return AddElement(parent, name, string.Format(numberFormat, "{0},{1},{2},{3}", value.X, value.Y, value.Width, value.Height));
		}

		public static XmlElement AddElement(XmlNode parent, string name, List<string> value)
		{
			// The container element holds only Item children; a null list leaves it empty, which
			// reads back as an empty list.
			XmlElement element = AddElement(parent, name, "");
			if (value != null)
				foreach (string item in value)
					AddElement(element, "Item", item);
			return element;
		}

		public static XmlElement AddElement(XmlNode parent, string name, List<int> value)
		{
			XmlElement element = AddElement(parent, name, "");
			if (value != null)
				foreach (int item in value)
					AddElement(element, "Item", item);
			// Each int goes through the int overload, so items use the same invariant format as
			// single values.
			return element;
		}

		#endregion

		#region AddElement (XmlWriter)

		/// <summary>
		/// The writer must be positioned where an element may start; it gets no return value
		/// because nothing can be nested under a string written this way.
		/// </summary>
		public static void AddElement(XmlWriter writer, string name, string value)
		{
			writer.WriteElementString(name, value == null ? "" : value);
		}

		public static void AddElement(XmlWriter writer, string name, bool value)
		{
			writer.WriteElementString(name, value.ToString());
		}

		public static void AddElement(XmlWriter writer, string name, int value)
		{
			writer.WriteElementString(name, value.ToString(numberFormat));
		}

		public static void AddElement(XmlWriter writer, string name, double value)
		{
			writer.WriteElementString(name, value.ToString("R", numberFormat));
		}

		public static void AddElement(XmlWriter writer, string name, TimeSpan value)
		{
			writer.WriteElementString(name, value.Ticks.ToString(numberFormat));
		}

		#endregion

		#region LoadElement

		/// <summary>
		/// The indexer finds only the first direct child with that name, not deeper descendants.
		/// Null here is the one signal the callers use to return their default.
		/// </summary>
		private static string Text(XmlNode node, string name)
		{
			if (node == null)
				return null;
			XmlElement element = node[name];
			return element == null ? null : element.InnerText;
		}

		public static string LoadElementString(XmlNode node, string name)
		{
			return LoadElementString(node, name, "");
		}

		/// <summary>
		/// An element that is present but empty returns "", not the default.
		/// </summary>
		public static string LoadElementString(XmlNode node, string name, string defaultValue)
		{
			string text = Text(node, name);
			return text == null ? defaultValue : text;
		}

		public static bool LoadElementBool(XmlNode node, string name)
		{
			return LoadElementBool(node, name, false);
		}

		public static bool LoadElementBool(XmlNode node, string name, bool defaultValue)
		{
			string text = Text(node, name);
			if (text == null)
				return defaultValue;
			// Whitespace is trimmed first, so " 1 " counts as true. Any text other than 1, 0 or a
			// case-insensitive true/false, such as "yes", throws FormatException.
			text = text.Trim();
			if (text == "1")
				return true;
			if (text == "0")
				return false;
			return bool.Parse(text);
		}

		public static int LoadElementInt(XmlNode node, string name)
		{
			return LoadElementInt(node, name, 0);
		}

		public static int LoadElementInt(XmlNode node, string name, int defaultValue)
		{
			string text = Text(node, name);
			// An empty element throws FormatException, and a value outside int range throws
			// OverflowException; leading or trailing spaces and a sign are accepted.
			return text == null ? defaultValue : int.Parse(text, numberFormat);
		}

		public static ulong LoadElementUInt64(XmlNode node, string name, ulong defaultValue)
		{
			string text = Text(node, name);
			return text == null ? defaultValue : ulong.Parse(text, numberFormat);
		}

		public static double LoadElementDouble(XmlNode node, string name)
		{
			return LoadElementDouble(node, name, 0.0);
		}

		public static double LoadElementDouble(XmlNode node, string name, double defaultValue)
		{
			string text = Text(node, name);
			// NumberStyles.Float accepts the exponent form that "R" can produce, but not thousands
			// separators.
			return text == null ? defaultValue : double.Parse(text, NumberStyles.Float, numberFormat);
		}

		public static TimeSpan LoadElementTimeSpan(XmlNode node, string name, TimeSpan defaultValue)
		{
			string text = Text(node, name);
			return text == null ? defaultValue : new TimeSpan(long.Parse(text, numberFormat));
		}

		public static short LoadElementInt16(XmlNode node, string name, short defaultValue)
		{
			string text = Text(node, name);
			return text == null ? defaultValue : short.Parse(text, numberFormat);
		}

		public static ushort LoadElementUInt16(XmlNode node, string name, ushort defaultValue)
		{
			string text = Text(node, name);
			return text == null ? defaultValue : ushort.Parse(text, numberFormat);
		}

		public static uint LoadElementUInt32(XmlNode node, string name, uint defaultValue)
		{
			string text = Text(node, name);
			return text == null ? defaultValue : uint.Parse(text, numberFormat);
		}

		public static long LoadElementInt64(XmlNode node, string name, long defaultValue)
		{
			string text = Text(node, name);
			return text == null ? defaultValue : long.Parse(text, numberFormat);
		}

		public static byte[] LoadElementByteArray(XmlNode node, string name, byte[] defaultValue)
		{
			string text = Text(node, name);
			// Text that is not valid base64 throws FormatException.
			return text == null ? defaultValue : Convert.FromBase64String(text);
		}

		public static Rectangle LoadElementRectangle(XmlNode node, string name, Rectangle defaultValue)
		{
			string text = Text(node, name);
			if (text == null)
				return defaultValue;
			// With fewer than four comma-separated parts the indexing throws; parts after the
			// fourth are ignored.
			string[] parts = text.Split(',');
			return new Rectangle(int.Parse(parts[0], numberFormat), int.Parse(parts[1], numberFormat), int.Parse(parts[2], numberFormat), int.Parse(parts[3], numberFormat));
		}

		public static List<string> LoadElementStringList(XmlNode node, string name)
		{
			List<string> list = new List<string>();
			// A missing container gives an empty list, never null. Every child element counts
			// whatever its name, while text and comment nodes are skipped.
			XmlElement element = node == null ? null : node[name];
			if (element != null)
				foreach (XmlNode item in element.ChildNodes)
					if (item is XmlElement)
						list.Add(item.InnerText);
			return list;
		}

		public static List<int> LoadElementIntList(XmlNode node, string name)
		{
			List<int> list = new List<int>();
			// One item that does not parse as an int makes the whole call throw.
			foreach (string item in LoadElementStringList(node, name))
				list.Add(int.Parse(item, numberFormat));
			return list;
		}

		#endregion
	}
}
