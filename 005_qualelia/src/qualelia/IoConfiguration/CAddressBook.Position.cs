/*
 * CAddressBook: the byte position of the reader in the file (the start of the next line), from
 * the stream position less the characters the reader has buffered but not handed out yet.
 */
using System.IO;

namespace qualelia.IoConfiguration
{
    public partial class CAddressBook
    {
        public long GetPosition()
        {
            StreamReader sr = Reader as StreamReader;
            if (sr == null || fiCharPos == null || fiCharLen == null)
                return -1;
            int charPos = (int)fiCharPos.GetValue(sr);
            int charLen = (int)fiCharLen.GetValue(sr);
            return sr.BaseStream.Position - charLen + charPos;
        }
    }
}
