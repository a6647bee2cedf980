/*
 * Holds symbol files keyed by string in a single instance, which is created on first access to
 * Current. The symbol path is read once, from the "Ethercat" configuration entry, when that
 * instance is built. LoadAll forces every file to load and UnloadAll drops every tree.
 */
using System.Collections.Generic;

public class SymbolManager
{
  protected static SymbolManager current;
  protected string symbolPath;
  protected Dictionary<string, SymbolFile> list;

  public static SymbolManager Current
  {
    get
    {
      if (current == null)
        current = new SymbolManager();
      return current;
    }
  }

  public void LoadAll()
  {
    foreach (SymbolFile file in list.Values)
      file.Load(true);
  }

  public void UnloadAll()
  {
    foreach (SymbolFile file in list.Values)
      file.Unload();
  }

  public string SymbolPath
  {
    get { return symbolPath; }
  }

  protected SymbolManager()
  {
    list = new Dictionary<string, SymbolFile>();
    symbolPath = ConfigLoader.GetPath("Ethercat");
  }

  /// <summary>
  /// Overridable factory, so a derived manager can supply its own SymbolFile type.
  /// </summary>
  protected virtual SymbolFile CreateFile(SymbolKey key)
  {
    return new SymbolFile(key, symbolPath);
  }
}
