/*
 * The missing half of CDbfFile: its column class and the reading of the dBASE header (record
 * count, record length and the field descriptors up to the 0x0D terminator), the same layout
 * 005's DbfReader reads.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace qualelia.S7Adb
{
    class CDbfField
    {
        public CDbfField(String name) { this.name = name; value = String.Empty; }
        public String name;
        public String value;
    }

    partial class CDbfFile
    {
        protected void ParseHeader()
        {
            byte[] header = sr.ReadBytes(32);
            if (header.Length < 32)
                throw CreateException();
            nrRecords = BitConverter.ToInt32(header, 4);
            int headerLength = BitConverter.ToInt16(header, 8);
            recordLength = BitConverter.ToInt16(header, 10);

            List<CDbfField> list = new List<CDbfField>();
            while (sr.BaseStream.Position + 32 <= headerLength)
            {
                byte[] desc = sr.ReadBytes(32);
                if (desc[0] == 0x0D)
                    break;
                int end = Array.IndexOf(desc, (byte)0, 0, 11);
                list.Add(new CDbfField(Encoding.GetEncoding(1252).GetString(desc, 0, end < 0 ? 11 : end)));
            }
            fields = list.ToArray();
            sr.BaseStream.Position = headerLength;
        }
    }
}
