/*
 * Parses an INI-style text file, read as Windows-1252, into a table of sections keyed by
 * upper-cased name, each holding the key/value pairs found under that header. The constructor
 * reads the whole file and closes it, so later GetValue and GetInt calls only query memory and
 * return an empty string or zero when a section, key or number is missing.
 */
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Text;

public class IniFile
{
  protected Hashtable sections;
  protected string directory;
  protected int fileSize;

  public IniFile(string fileName)
  {
    sections = new Hashtable();
    directory = Path.GetDirectoryName(fileName);

    FileStream stream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
    StreamReader reader = new StreamReader(stream, Encoding.GetEncoding(1252));
    try
    {
    // Length in bytes of the raw file, not the number of characters read.
    fileSize = (int)stream.Length;

    char[] separator = new char[] { '=' };
    StringDictionary current = null;

    string line = reader.ReadLine();
    while (line != null)
    {
      line = line.Trim();
      if (line.Length == 0)
      {
        // A blank line ends the current section, so key lines after it are ignored until the next
        // header.
        current = null;
      }
      else if (line[0] == '[')
      {
        current = new StringDictionary();
        // The first and last characters are dropped without checking that the last one is ']'; a
        // repeated section name makes Hashtable.Add throw, which aborts the constructor.
        string sectionName = line.Substring(1, line.Length - 2).ToUpper();
        sections.Add(sectionName, current);
      }
      else if (current != null)
      {
        // Splits at the first '=' only and trims nothing more, so "a = b=c" gives key "a " and
        // value " b=c"; lines without '=' are skipped.
        string[] parts = line.Split(separator, 2);
        if (parts.Length >= 2)
          current.Add(parts[0], parts[1]);
      }
      line = reader.ReadLine();
    }
    }
    finally
    {
      // Closing the reader also closes the underlying stream.
      reader.Close();
    }
  }

  public string DirectoryName
  {
    get { return directory; }
  }

  public int FileSize
  {
    get { return fileSize; }
  }

  public string GetValue(string section, string key)
  {
    StringDictionary entries = sections[section.ToUpper()] as StringDictionary;
    if (entries == null)
      return string.Empty;

    string value = entries[key];
    if (value == null)
      return string.Empty;
    return value;
  }

  public int GetInt(string section, string key)
  {
    string value = GetValue(section, key);
    int result = 0;
    if (value.Length != 0)
    {
      try
      {
        // Any value that does not parse, such as "12x", leaves the result at 0.
        result = int.Parse(value);
      }
      catch (System.Exception)
      {
      }
    }
    return result;
  }
}
