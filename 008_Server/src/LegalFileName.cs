using System;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Class to help check if a string is a valid Windows file name
/// or to convert an arbitrary string to a valid Windows file name
/// </summary>
internal class LegalFileName
{
	// just to get handy sets containing all invalid characters for file names
	static char[] invalidFileChars;

	static LegalFileName()
	{
		List<char> charList = new List<char>();
		
		// first we got some invalid path name chars from framework
		invalidFileChars = Path.InvalidPathChars;			
		for (int i = 0; i < invalidFileChars.Length; ++i)
		{
			charList.Add(invalidFileChars[i]);
		}

		// then we add the additional invalid file name chars
		charList.Add('\\');
		charList.Add('/');
		charList.Add('?');
		charList.Add('*');
		charList.Add(':');
		charList.Add(InvalidChar);

		invalidFileChars = charList.ToArray();
	}

	private const char InvalidChar = '\0';

	public static string ReplaceInvalidChars(string origString)
	{
		for (int i = 0; i < invalidFileChars.Length; ++i)
		{
			origString = origString.Replace(invalidFileChars[i],'_');
		}
		
		return origString;
	}

	public static int IndexOfInvalidChar(string filename)
	{
		return filename.IndexOfAny(invalidFileChars);
	}

	public static string SanitizeText(string text)
	{
		if (string.IsNullOrEmpty(text))
			return text;

		string x = text.Replace('\0', ' ');
		x = x.Replace('\r', ' ');
		return x.Replace('\n', ' ');
	}
}
