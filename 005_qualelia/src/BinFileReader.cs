using System;
using System.Text;
using System.IO;

using qualelia.Utility;

class DbfField
{
    public DbfField(int nCol, int nLen, string strName) { offset = nCol; length = nLen; name = strName; value = string.Empty; }
    public int offset;
    public int length;
    public string name;
    public string value;
}

[System.ComponentModel.DefaultProperty("Column")]
partial class DbfReader
{
    public string FileName;
	public DateTime FileTime;
    protected BinaryReader reader;
    protected DbfField[] fields;
    protected int recordNr = -1;
    protected int nrRecords;
    protected int recordLength;

    public DbfReader(string filename)
    {
        FileName = filename;
        recordNr = -1;

        FileStream stream = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.Read);
        reader = new BinaryReader(stream, Encoding.GetEncoding(1252));

        FileInfo fInfo = new FileInfo(filename);
        FileTime = fInfo.LastWriteTimeUtc;

        ReadHeader();
    }

    public int RecordNr
    {
        get { return recordNr; }
    }

    [System.Runtime.CompilerServices.IndexerName("Values")]
    public string this[int index]
    {
        get
        {
            if (fields == null || fields.Length <= index)
                throw CreateError();

            return fields[index].value;
        }
    }

    public int NrColumns
    {
        get
        {
            return fields.Length;
        }
    }

    public DbfField GetField(string name)
    {
        for (int i = 0; i < fields.Length; ++i)
            if (string.Compare(fields[i].name, name, true) == 0)
                return fields[i];
        throw new Exception(Localizer.GetString("ErrMissingColumn", name));
    }		

    public void Close()
    {
        if (reader != null)
            reader.Close();
        reader = null;
    }

    protected Exception CreateError()
    {
        return new Exception(String.Format("Error in {0} at record {1}", FileName, RecordNr.ToString()));
    }
}
