/*
 * Identifies a symbol source by path and credentials. Setting Path also derives localName by
 * removing every ':' and '\', so C:\Sym\a.xml gives CSyma.xml, and a null path becomes "".
 * IsSameAs compares the path case-insensitively and the user name exactly, and compares passwords
 * only when a user name is set.
 */
using System;
using System.Text;

[Serializable]
public class SymbolKey
{
  private string userName;
  private string password;
  private string path;
  private string localName;

  public string Path
  {
    get { return path; }
    set
    {
      if (value == null)
        value = "";
      path = value;
      localName = RemoveSeparators(path);
    }
  }

  public bool IsSameAs(SymbolKey other)
  {
    if (string.Compare(path, other.path, true) != 0)
      return false;
    if (userName != other.userName)
      return false;
    if (!string.IsNullOrEmpty(userName) && password != other.password)
      return false;
    return true;
  }

  public SymbolKey Clone()
  {
    SymbolKey key = new SymbolKey();
    key.path = path;
    key.localName = localName;
    key.userName = userName;
    key.password = password;
    return key;
  }

  private string RemoveSeparators(string text)
  {
    StringBuilder sb = new StringBuilder(text.Length);
    foreach (char c in text)
    {
      switch (c)
      {
        case ':':
        case '\\':
          break;
        default:
          sb.Append(c);
          break;
      }
    }
    return sb.ToString();
  }
}
