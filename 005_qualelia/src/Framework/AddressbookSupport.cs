/*
 * Helpers of the Simadyn/TDC and OpenPCS symbol readers (ConfigBase, CpuInfo, OpenPcsSymbolCache):
 * CSimadynAddressBook (a CAddressBook over a Simadyn address book: fields are separated by tabs or
 * blanks), LoggerBase (where the OpenPCS reader reports errors).
 */
using System;

public interface LoggerBase
{
    void LogError(string message);
}

namespace qualelia.IoConfiguration
{
    public class CSimadynAddressBook : CAddressBook
    {
        private static readonly char[] simadynSeparators = new char[] { '\t', ' ' };

        public CSimadynAddressBook(string fileName) : base(fileName, true, simadynSeparators)
        {
        }

        public CSimadynAddressBook(string fileName, int filePos, int lineNr) : base(fileName, filePos, lineNr)
        {
            separators = simadynSeparators;
        }

        protected override void ParseCurrentLine()
        {
            segments = CurrentLine == null ? new string[0] : CurrentLine.Split(separators, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
