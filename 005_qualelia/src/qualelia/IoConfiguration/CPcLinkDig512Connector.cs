/*
 * Adds drop and register numbers to a connector. Setting either number writes it to every one of
 * its signals, and both are carried through import and export.
 */
using System;
using System.Windows.Forms;
using qualelia.IoConfiguration;
using System.Reflection;
using qualelia.Utility;

namespace qualelia.IoConfiguration
{
    [Serializable]
    [System.Reflection.Obfuscation]
    public class CPcLinkDig512Connector : CDig512Connector
    {
        public CPcLinkDig512Connector(int index, SignalBase[] digitals)
            : base(index, digitals)
        {
        }

        public int DropNr
        {
            get
            {
                // Reads from the first signal only, so the connector must hold at least one
                // signal. The setter keeps all signals equal.
                return ((BitRegisterSignal)signals[0]).DropNr;
            }
            set
            {
                for (int i = 0; i < signals.Length; ++i)
                    ((BitRegisterSignal)signals[i]).DropNr = value;
            }
        }

        public int RegisterNr
        {
            get
            {
                return ((BitRegisterSignal)signals[0]).RegisterNr;
            }
            set
            {
                for (int i = 0; i < signals.Length; ++i)
                    ((BitRegisterSignal)signals[i]).RegisterNr = value;
            }
        }

        public override void ImportExport(bool bImport, SignalSerializer inputIEHeader)
        {
            int dropNr = DropNr;
            int registerNr = RegisterNr;
            // On export the current values are written under ids 17 and 18 with ranges 0..55 and
            // 0..63. On import the values read are pushed to every signal before the base exchange
            // runs.
            inputIEHeader.Exchange(bImport, 17, ref dropNr, dropNr, 0, 55);
            inputIEHeader.Exchange(bImport, 18, ref registerNr, registerNr, 0, 63);

            if (bImport)
            {
                DropNr = dropNr;
                RegisterNr = registerNr;
            }

            base.ImportExport(bImport, inputIEHeader);
        }
    }
}
