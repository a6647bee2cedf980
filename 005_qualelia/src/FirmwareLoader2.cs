/* Module: cp0400.cs
 * Hardware specific part for access to qualeliaPADU/PCI expansion bus. Privides supporting for interface cards.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.Collections.Generic;

using qualelia.Utility;
using qualelia.Logging;
using qualelia;

// Module. Supporting for PADU/PCI expansion bus devices. All card with padu bus interface.
public partial class FirmwareLoader2 {
    /// <summary>
    /// Every logged line is kept here with its time stamp, so all messages of a run stay available
    /// even when the callback is missing or has been dropped.
    /// </summary>
    protected StringBuilder log;
    protected string source;
    /// <summary>
    /// Optional receiver for messages. LogError or LogMessage set it to null the first time its
    /// Report throws, so later messages go only to the log.
    /// </summary>
    protected IQualeliaCallback callback;
    /// <summary>
    /// Chooses which of two same-named overloads the ReadBool, TransferBytes and ReadBlock wrappers
    /// call. The default false takes the second branch of each.
    /// </summary>
    protected bool useAlternateBus = false;

    public FirmwareLoader2() {
        log = new StringBuilder();
        source = string.Empty;
        callback = null;
    }

    /// <summary>
    /// Returns null for a null handle; otherwise returns five strings read under the shared lock.
    /// The first four positions are relative to GetDeviceOffset. For the matching code they are
    /// 0x1D0000, 0x1D0080, 0x3D0000 and 0x3D0080; otherwise 0, 0x80, 0x200000 and 0x200080. The
    /// fifth is always read at 0x1E0000, whatever the code.
    /// </summary>
    public unsafe string[] ReadFirmwareRecords(void* pADmxHandle, short nErrorCode) {
        string[] strLocations = null;
        BoardHandle* pHandle = (BoardHandle*) pADmxHandle;
        if (pHandle == null)
            return null;

        // The lock is static, so these reads are serialized across all loader instances, not only
        // this one.
        using (new ScopeGuard(syncLock)) {
            string[] retVal;

            int nOffset = GetDeviceOffset(nErrorCode);

            strLocations = new string[5];

            strLocations[0] = ReadFirmwareString(pHandle, nOffset);
            strLocations[1] = ReadFirmwareString(pHandle, nOffset + 128);
            strLocations[2] = ReadFirmwareString(pHandle, nOffset + 2097152);
            strLocations[3] = ReadFirmwareString(pHandle, nOffset + 2097280);
            strLocations[4] = ReadFirmwareString(pHandle, 1966080);

            retVal = strLocations;
            return retVal;
        }
    }

    /// <summary>
    /// Keys and values come back upper-cased, and keys inside a section get the section name and a
    /// backslash in front. So "[Main]" then "Ver = 1.2" yields key "MAIN\VER " (the name is not
    /// trimmed) with value "1.2". Lines with no '=' or starting with '=' are ignored. Reading stops
    /// at the first empty line or at end of stream, and a repeated key makes Dictionary.Add throw.
    /// </summary>
    public static Dictionary<string, string> ParseIniFile(System.IO.Stream str) {
        Dictionary<string, string> values = new Dictionary<string, string>();
        System.IO.TextReader tr = new System.IO.StreamReader(str, System.Text.Encoding.ASCII);
        string Line = tr.ReadLine();
        string section = "";
        while (!string.IsNullOrEmpty(Line)) {
            Line = Line.ToUpper();
            if (Line.StartsWith("[")) {
                // Drops the first and the last character whatever the last one is, so "[Main]"
                // becomes "MAIN".
                section = Line.Substring(1, Line.Length - 2);
            }
            else {
                int nSplitter = Line.IndexOf('=');
                if (nSplitter > 0) {
                    string sName = Line.Remove(nSplitter);
                    if (section.Length > 0) {
                        sName = section + "\\" + sName;
                    }

                    string sData;

                    // A line ending in '=' gets an empty value instead of a Substring call past
                    // the end.
                    if (nSplitter < Line.Length - 1) {
                        sData = Line.Substring(nSplitter + 1).Trim();
                    }
                    else {
                        sData = "";
                    }

                    values.Add(sName, sData);
                }
            }

            Line = tr.ReadLine();
        }
        return values;
    }


    public string Source {
        get { return source; }
    }

    // saves the error message and sends it to the status bar
    protected void LogError(string sMessage) {
        string msgTime = null;
        DateTime t = DateTime.Now;
        msgTime = string.Format("{0} : **** ERROR ***** : {1}", t.ToString("HH:mm:ss.fff"), sMessage);
        log.AppendLine(msgTime);

        // send to qualelia
        if (callback != null) {
            try {
                // A throwing callback is dropped so that it cannot stop the loader; the message is
                // still kept in the log and sent to the debug logger below.
                callback.Report(qualeliaMessageType.Error, msgTime, false);
            }
            catch (Exception) {
                callback = null;
            }
        }
        qualeliaLogger.DebugFormat("FOB-D firmware loading error: {0}", sMessage);
    } // LogError

    // saves the message and sends it to the status bar
    protected void LogMessage(string sMessage, bool bImmediate) {
        string msgTime = null;
        DateTime t = DateTime.Now;
        msgTime = string.Format("{0} : {1}", t.ToString("HH:mm:ss.fff"), sMessage);
        log.AppendLine(msgTime);

        // send to qualelia
        if (callback != null) {
            try {
                callback.Report(qualeliaMessageType.Info, msgTime, bImmediate);
            }
            catch (Exception) {
                callback = null;
            }
        }
    } // LogMessage

    // converts an error code to an ofset the memory
    protected int GetDeviceOffset(short nErrorCode) {
        // Only this one code gives offset 0x1D0000; every other code, zero included, gives 0.
        // unchecked is needed because the hex literal is outside the short range.
        bool bIsFOB_D = (nErrorCode == unchecked((short) 0xFFFFFEC1));
        return bIsFOB_D ? 0x1D0000 : 0x00;
    } // GetDeviceOffset

    /// <summary>
    /// Both branches get the same arguments; only useAlternateBus decides which overload runs.
    /// </summary>
    protected unsafe bool ReadBool(void* pADmxHandle, int address) {
        return (this.useAlternateBus)
                   ? ReadBoolOnAlternateBus(pADmxHandle, address)
                   : ReadBoolOnMainBus(pADmxHandle, address);
    }

    protected unsafe int TransferBytes(void* pADmxHandle, int address, byte[] values, int offset, int count) {
        return (this.useAlternateBus)
                   ? TransferBytesOnAlternateBus(pADmxHandle, address, values, offset, count)
                   : TransferBytesOnMainBus(pADmxHandle, address, values, offset, count);
    }

    // reverses the bit order of a byte
    protected byte ReverseBits(byte nData) {
        // Starts from the lowest bit and pushes it up once for each further bit, and the final
        // shift fills the positions the loop did not reach. Example 0x06: 1, then 3, then shifted
        // left by 5 gives 0x60. 0x01 skips the loop and shifts by 7 to 0x80.
        byte nRetVal = (byte) (nData & 0x01);
        int shift = 7;
        for (nData >>= 1;
             nData != 0;
             nData >>= 1) {
            nRetVal <<= 1;
            nRetVal |= (byte) (nData & 0x01);
            shift--;
        }
        nRetVal <<= shift;

        return nRetVal;
    }

    // safe way to get string from string table
    protected string GetValueOrEmpty(Dictionary<string, string> table, string key) {
        string dummy = null;
        dummy = "";
        // A missing key gives an empty string; a present key returns its stored value.
        if (table.TryGetValue(key, out dummy) == false) {
            return "";
        }
        return dummy;
    }

    // decrypts the stream
    protected System.IO.Stream DecryptStream(System.IO.Stream str) {
        // RijndaelManaged defaults to 128-bit blocks, CBC and PKCS7 padding, so the input must
        // hold whole blocks with valid padding or reading throws CryptographicException.
        System.Security.Cryptography.SymmetricAlgorithm sa = null;
        sa = new System.Security.Cryptography.RijndaelManaged();
        sa.KeySize = 256;
        byte[] k = new byte[32];	// firmware key goes here, 32 Bytes = 256 Bits
        byte[] s = new byte[16];	// firmware IV goes here, 16 Bytes = 128 Bits
        System.Security.Cryptography.ICryptoTransform tr = null;
        tr = sa.CreateDecryptor(k, s);

        System.Security.Cryptography.CryptoStream strDec = null;
        strDec = new System.Security.Cryptography.CryptoStream(str, tr, System.Security.Cryptography.CryptoStreamMode.Read);

        byte[] data = null;
        data = new byte[0x10000];
        System.IO.Stream strOut = null;
        // The input must be seekable for Length. Its length is enough capacity because removing
        // padding only shrinks the data.
        strOut = new System.IO.MemoryStream((int) (str.Length));
        System.IO.BinaryReader br = null;
        br = new System.IO.BinaryReader(strDec);
        // Copies in 64 KiB chunks until the crypto stream returns 0 at end of input.
        int nRead = br.Read(data, 0, data.Length);
        while (nRead > 0) {
            strOut.Write(data, 0, nRead);
            nRead = br.Read(data, 0, data.Length);
        }
        // Rewound so callers read the plaintext from the start.
        strOut.Seek(0, System.IO.SeekOrigin.Begin);
        return strOut;
    }

    protected static object syncLock = new object();

    protected unsafe bool ReadBlock(void* pADmxHandle, FirmwareChunk pdPart) {
        return (useAlternateBus)
                   ? ReadBlockOnAlternateBus(pADmxHandle, pdPart)
                   : ReadBlockOnMainBus(pADmxHandle, pdPart);
    }

    protected class FirmwareChunk {
        public int Offset;
        public int Length;
        public string Tag;
        public ICSharpCode.SharpZipLib.Zip.ZipEntry Entry;
        public byte[] Data;

        public FirmwareChunk(int nAddress, int nLength, byte[] arrData) {
            Offset = nAddress;
            Length = nLength;
            Data = arrData;
            Tag = null;
        }

        /// <summary>
        /// Splits the entry name on '_': the first part is Offset, the last is Length, and the
        /// third, when there are at least three parts, is Tag. "4096_A_B_256" gives Offset 4096,
        /// Tag "B" and Length 256; "4096_256" gives no Tag. With exactly three parts the length
        /// part doubles as Tag. Non-numeric parts throw FormatException.
        /// </summary>
        public FirmwareChunk(ICSharpCode.SharpZipLib.Zip.ZipEntry zEntry) {
            string[] info = null;
            this.Entry = zEntry;
            info = zEntry.Name.Split('_');
            Offset = int.Parse(info[0]);
            Length = int.Parse(info[info.Length - 1]);
            if (info.Length > 2) {
                Tag = info[2];
            }
            else {
                Tag = null;
            }
            // Buffer sized to Length, to be filled from the entry later.
            Data = new byte[Length];
        }

    } // class FirmwareChunk

    #region EEPROM

    /// <summary>
    /// Works the bridge EEPROM through two 32-bit values of the slot, at 0x84 and 0x88. Every byte
    /// goes through WriteByte or ReadByte, each of which first waits in WaitNotBusy, and
    /// FinishWrite ends a command sequence. It assumes a single caller at a time.
    /// </summary>
    protected class Plx8311Programmer {
        #region Variables

        private FirmwareLoader2 owner;

        private IoMap ioMap;
        private int slot;

        #endregion

        public Plx8311Programmer(FirmwareLoader2 cpi, IoMap admx, int nSlotNum) {
            this.owner = cpi;
            this.ioMap = admx;
            this.slot = nSlotNum;
        }

        #region Methode(n)

        public void WriteEeprom(byte[] abyData, int nIndex, int nLength) {
            // Clears the low 12 bits of the value at 0x84, sets them to 4 and passes it back
            // before any EEPROM traffic; VerifyEeprom does the same.
            uint dwRegValue = ioMap.ReadSlotRegister((uint) slot, 0x84);
            dwRegValue &= 0xFFFFF000;
            dwRegValue |= 0x04;
            ioMap.WriteSlotRegister((uint) slot, 0x84, dwRegValue);
            // Sends 6 and then 1 and 0 as separate sequences, then polls until status bit 0
            // clears.
            WriteByte(6);
            FinishWrite();
            WriteByte(1);
            WriteByte(0);
            FinishWrite();

            while ((ReadStatus() & 0x01) != 0) ;

            // Target addresses start at 0 whatever nIndex is; nIndex only selects the source
            // bytes.
            int address = 0;
            for (int i = 0; i < nLength; ++i) {
                // remap address bits
                WriteByte(6);
                FinishWrite();
                // Address bit 8 moves to bit 3 of the command byte: 0x1A5 sends 0x0A then 0xA5,
                // and 0x05 sends 0x02 then 0x05. Bits above 8 are lost, so only 512 distinct
                // addresses are reachable.
                WriteByte((uint) (((address & 0x100) >> 5) | 2));
                WriteByte((uint) address);
                WriteByte(abyData[nIndex + i]);
                FinishWrite();

                while ((ReadStatus() & 0x01) != 0) ;

                // next address
                ++address;
            }

            // enable read only mode with address remap
            WriteByte(6);
            FinishWrite();
            WriteByte(1);
            WriteByte(0x0C);
            FinishWrite();

            while ((ReadStatus() & 0x01) != 0) ;
        }

        /// <summary>
        /// Sends the read command with address 0 once, then reads nLength bytes one by one. It
        /// compares them with abyData from index 0, with no index offset as in WriteEeprom. The
        /// first mismatch is logged with its index and ends the check, and FinishWrite closes the
        /// sequence on both paths.
        /// </summary>
        public bool VerifyEeprom(byte[] abyData, int nLength) {
            owner.LogMessage("Verifying PLX8311 EEPROM data", false);

            uint dwRegValue = ioMap.ReadSlotRegister((uint) slot, 0x84);
            dwRegValue &= 0xFFFFF000;
            dwRegValue |= 0x04;
            ioMap.WriteSlotRegister((uint) slot, 0x84, dwRegValue);

            int address = 0;
            WriteByte((uint) (((address & 0x100) >> 5) | 3));
            WriteByte((uint) address);
            for (int i = 0; i < nLength; ++i) {
                uint dwValue = this.ReadByte();

                byte byRead = (byte) (dwValue & 0xFF);
                if (byRead != abyData[i]) {
                    byte bExpected = abyData[i];
                    byte bRead = byRead;
                    int nReadAddress = i;
                    owner.LogError(string.Format("Verification failed at address 0x{0}. Read=0x{1} <-> Expected=0x{2}",
                                      nReadAddress.ToString("X2"),
                                      bRead.ToString("X2"),
                                      bExpected.ToString("X2")));
                    FinishWrite();
                    return false;
                }
            }
            FinishWrite();
            owner.LogMessage("PLX8311 EEPROM data OK", false);
            return true;
        } // VerifyEeprom

        /// <summary>
        /// Polls the value at 0x88 up to 100 times until bit 19 is clear, and throws after the
        /// 100th try. It returns the last value with bit 31 cleared, which callers use as the base
        /// for their next write.
        /// </summary>
        private uint WaitNotBusy() {
            uint i = 0;
            uint dwReg136 = 0;

            while (i < 100) {
                dwReg136 = this.ioMap.ReadSlotRegister((uint) slot, 0x88);
                if ((dwReg136 & 1 << 19) == 0) {
                    break;
                }
                i += 1;
            }

            if (i == 100) {
                throw new Exception("EEPROM Busy timeout!");
            }

            return (dwReg136 & 0x7fffffff);
        }

        private void FinishWrite() {
            uint dwReg136 = WaitNotBusy();
            // Clears bits 16 to 18 and keeps the rest, ending the command sequence.
            dwReg136 &= ~(uint) (0x07 << 16);
            ioMap.WriteSlotRegister((uint) slot, 0x88, dwReg136);
        } // Eeprom_Final_Write

        // ---------------------------------------------------------------------------------------------

        private uint ReadByte() {
            uint dwReg136 = WaitNotBusy();
            // Sets bits 17 and 18, writes, waits again, then takes bits 8 to 15 as the byte read.
            dwReg136 |= (0x06 << 16);
            this.ioMap.WriteSlotRegister((uint) slot, 0x88, dwReg136);

            dwReg136 = WaitNotBusy();
            uint dwValue = (dwReg136 >> 8) & 0xFF;

            return dwValue;
        }

        private void WriteByte(uint dwAddress) {
            // Places the argument's low 8 bits in bits 0 to 7 and sets bits 16 and 18 on top of
            // the current value.
            uint dwReg136 = WaitNotBusy();
            dwReg136 &= ~(uint) 0xFF;
            dwReg136 |= (dwAddress & 0xff) | (5 << 16);
            ioMap.WriteSlotRegister((uint) slot, 0x88, dwReg136);
        }

        private uint ReadStatus() {
            // A full status read: send 5, read one byte, end the sequence. Callers test bit 0 of
            // the result.
            WriteByte(5);
            uint dwEEPROM_CTRL = ReadByte();
            FinishWrite();

            return dwEEPROM_CTRL;
        }

        #endregion
    }

    #endregion
}
