/*
 * Writes a text log through a StreamWriter on a newly created file, with formatted write helpers,
 * position queries and seeks. The constructor creates a missing directory and replaces any
 * existing file. Close ends writing and can delete the file.
 */
using System;
using System.IO;
using System.Text;

/// <summary>
/// wrapper to StreamWriter for a text log file
/// </summary>
class TextLogWriter
{
    protected StreamWriter Writer;
    protected string FilePath;

    public TextLogWriter(string file)
    {
        FilePath = file;
        string dir = Path.GetDirectoryName(file);
        if(!string.IsNullOrEmpty(dir) && !Directory.Exists( dir ))
            Directory.CreateDirectory(dir);

#pragma warning disable CA2000 // Dispose objects before losing scope
        FileStream fs = File.Create(file);
#pragma warning restore CA2000 // Dispose objects before losing scope
        // Text is encoded with code page 1252. The writer owns the file stream and closes it in
        // Close.
        Writer = new StreamWriter(fs, System.Text.Encoding.GetEncoding(1252));
    }
    public void WriteFormat(string text, object arg0)
    {
        Writer.Write(text, arg0);
    }
    public void Write(string text)
    {
        
        Writer.Write(text);
    }
    public void WriteLineFormat(string text, object arg0, object arg1, object arg2)
    {
        Writer.WriteLine(text, arg0, arg1, arg2);
    }
    public void WriteLineFormat(string text, object arg0, object  arg1)
    {
        Writer.WriteLine(text, arg0, arg1);
    }
    public void WriteLineFormat(string text, object arg0)
    {
        Writer.WriteLine(text, arg0);
    }
    public void WriteLine(string text)
    {
        Writer.WriteLine(text);
    }
    public void Flush()
    {
        Writer.Flush();
    }
    public void Close(bool delete)
    {
        Writer.Close();
        if(delete)
        {
            try
            {
                // A failed delete is ignored, so Close does not throw for it.
                File.Delete(FilePath);
            }
            catch (Exception)
            {
            }
        }
    }
    public int GetPosition()
    {
        // Flushing first makes the position include buffered text; the position is then cast to
        // int.
        Writer.Flush();
        return (int)Writer.BaseStream.Position;
    }
    public void SeekTo(int pos, SeekOrigin orig)
    {
        // Buffered text is flushed before moving, so it lands at the old position.
        Writer.Flush();
        Writer.BaseStream.Seek(pos, orig);
    }
};
