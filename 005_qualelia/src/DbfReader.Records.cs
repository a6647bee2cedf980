/*
 * The missing half of DbfReader: reading the dBASE header (record count, record length and the
 * field descriptors) and stepping through the records.
 */
using System;
using System.Collections.Generic;
using System.Text;

partial class DbfReader
{
    /// <summary>reads the file header and the field descriptors up to the 0x0D terminator</summary>
    protected void ReadHeader()
    {
        byte[] header = reader.ReadBytes(32);
        if (header.Length < 32)
            throw CreateError();
        nrRecords = BitConverter.ToInt32(header, 4);
        int headerLength = BitConverter.ToInt16(header, 8);
        recordLength = BitConverter.ToInt16(header, 10);

        List<DbfField> list = new List<DbfField>();
        int offset = 1;                             // byte 0 of a record is the deletion flag
        while (reader.BaseStream.Position + 32 <= headerLength)
        {
            byte[] desc = reader.ReadBytes(32);
            if (desc[0] == 0x0D)
                break;
            int end = Array.IndexOf(desc, (byte)0, 0, 11);
            string name = Encoding.GetEncoding(1252).GetString(desc, 0, end < 0 ? 11 : end);
            int length = desc[16];
            list.Add(new DbfField(offset, length, name));
            offset += length;
        }
        fields = list.ToArray();
        reader.BaseStream.Position = headerLength;
        recordNr = -1;
    }

    /// <summary>moves to the next record that is not deleted; false at the end</summary>
    public bool Next()
    {
        while (recordNr + 1 < nrRecords)
        {
            recordNr++;
            byte[] record = reader.ReadBytes(recordLength);
            if (record.Length < recordLength)
                throw CreateError();
            if (record[0] == (byte)'*')
                continue;
            foreach (DbfField f in fields)
                f.value = Encoding.GetEncoding(1252).GetString(record, f.offset, f.length).Trim();
            return true;
        }
        return false;
    }
}
