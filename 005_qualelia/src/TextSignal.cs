/*
 * A BitRegisterSignal whose settings exchange adds a data-type string with id 102 after the base
 * settings. That string is always empty on save and is dropped on load.
 */
using System;

    [Serializable]
    public class TextSignal : BitRegisterSignal, IRegisterSignal
    {
        public TextSignal(SignalLink parent, int index, int dropNr, int registerNr, int bitNr)
            : base(parent, index, dropNr, registerNr, bitNr)
        {
        }

        internal override void SerializeSettings(bool bLoad, SignalSerializer serializer)
        {
            string dataType = null;

            base.SerializeSettings(bLoad, serializer);
            dataType = String.Empty;
            serializer.Exchange(bLoad, 102, ref dataType, dataType, 100);
        }
    }
