/*
 * A StreamReader that decodes with code page 1252, counts ReadLine calls in lineNr and reports the
 * underlying file's name.
 */
using System.IO;
using System.Text;

internal class LineCountingStreamReader : StreamReader
{
	public int lineNr;
    public string FileName
    {
      get
		{
      FileStream result = null;
	result = base.BaseStream as FileStream;
	string str;
	if (result != null) {
	str = result.Name;
	} else {
	str = string.Empty;
	}
	return str;
	}
	}
	public LineCountingStreamReader(Stream stream) : base(stream, Encoding.GetEncoding(1252))
	{
		bool flag = false;
		try {
		lineNr = 0;
		flag = true;
		} finally {
		if (!flag) {
		Dispose(true);
		}
		}
	}
	/// <summary>
	/// The counter rises before the base read, so a final call that returns null at the end also
	/// counts.
	/// </summary>
	public override string ReadLine() {
		this.lineNr++;
		return base.ReadLine();
	}
	public bool IsAtEnd()
	{
		return base.EndOfStream;
	}
}
