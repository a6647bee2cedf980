/*
 * Writes INI-style text in the order the calls are made: WriteSection emits a "[name]" header and
 * the entry methods emit "key=value" lines beneath it. Write calls are valid only before Dispose,
 * which closes and releases the writer.
 */
using System;
using System.IO;

public class IniWriter : IDisposable
{
  protected StreamWriter writer;
  protected bool bFirstSection;

  public IniWriter(string fileName)
  {
    bFirstSection = true;
    writer = new StreamWriter(fileName);
  }

  private void Close()
  {
    if (writer != null)
    {
      writer.Close();
      writer = null;
    }
  }

  public void WriteSection(string name)
  {
    // A blank line goes before every header except the first, so the output starts directly with a
    // header.
    if (!bFirstSection)
      writer.WriteLine();
    else
      bFirstSection = false;

    writer.WriteLine("[" + name + "]");
  }

  public void WriteIntEntry(string key, int value)
  {
    // Values are written exactly as given, with no escaping, so a key containing '=' would be
    // split differently when the file is read back.
    writer.WriteLine(key + "=" + value.ToString());
  }

  public void WriteEntry(string key, string value)
  {
    writer.WriteLine(key + "=" + value);
  }

  protected virtual void ReleaseResources(bool disposing)
  {
    if (disposing)
      Close();
  }

  public void Dispose()
  {
    ReleaseResources(true);
    GC.SuppressFinalize(this);
  }
}
