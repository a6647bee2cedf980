/*
 * Base tree node holding a parent link and a name. Backslashes in names become dots because
 * GetFullSymbolName uses backslash as the separator, so root "M" with child "S" yields "\M\S".
 */
using System;

namespace qualelia.IoConfiguration
{
  [System.Reflection.Obfuscation]
  public class CSymbolObject : IComparable, IComparable<CSymbolObject>
  {
    protected CSymbolObject parent;
    protected string name;

    public CSymbolObject(CSymbolObject p, string name)
    {
      parent = p;
      Name = name;
    }

    public virtual string GetFullSymbolName()
    {
      if (parent != null)
        return string.Format("{0}\\{1}", parent.GetFullSymbolName(), Name);
      return "\\" + Name;
    }

    public virtual string Name
    {
      get { return name; }
      set
      {
        // A null name is stored as empty, so Name never returns null.
        if (value != null)
          name = value.Replace('\\', '.');
        else
          name = string.Empty;
      }
    }

    public CSymbolObject Parent
    {
      get { return parent; }
    }

    public virtual int CompareTo(CSymbolObject obj)
    {
      // Null sorts before any object; otherwise objects order by Name using culture-sensitive
      // string comparison.
      if (obj == null)
        return 1;
      return Name.CompareTo(obj.Name);
    }

    public virtual int CompareTo(object obj)
    {
      CSymbolObject other = obj as CSymbolObject;
      if (other == null)
        return 1;
      return Name.CompareTo(other.Name);
    }
  }
}
