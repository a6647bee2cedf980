/*
 * The missing half of CS7Dig512Connector: the S7 operand and symbol of a connector are those of
 * its 16 bits (S7DigitalSubSignal), which share one S7 word.
 */
using System;

namespace qualelia.IoConfiguration
{
    public partial class CS7Dig512Connector
    {
        public virtual string S7OperandName
        {
            get { return signals.Length > 0 ? ((S7DigitalSignal)signals[0]).S7OperandName : String.Empty; }
            set
            {
                foreach (S7DigitalSignal s in signals)
                    s.S7OperandName = value;
            }
        }

        public virtual string S7Symbol
        {
            get { return signals.Length > 0 ? ((S7DigitalSignal)signals[0]).S7Symbol : String.Empty; }
            set
            {
                foreach (S7DigitalSignal s in signals)
                    s.S7Symbol = value;
            }
        }
    }
}
