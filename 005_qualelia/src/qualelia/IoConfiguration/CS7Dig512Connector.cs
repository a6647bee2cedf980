using System;

namespace qualelia.IoConfiguration
{
    /// <summary>
	/// Class representing a connector of the S7/Dig512 IO configuration.
	/// </summary>
    [Serializable]
    [System.Reflection.Obfuscation]
    public partial class CS7Dig512Connector : CDig512Connector, IOperand
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="index">Connector index.</param>
        /// <param name="digitals">Digitals connected to the S7 device.</param>
        public CS7Dig512Connector(int index, SignalBase[] digitals)
            : base(index, digitals)
        {
        }

        #region IOperand Members

        /// <summary>
        /// Sets the S7 operand with the specified S7 operand description.
        /// </summary>
        /// <param name="connector">S7 operand description.</param>
        /// <param name="bUseComment">Set to <c>true</c> if comment of the HW interface configuration should be used.</param>
        /// <param name="bInteractive">Set to <c>true</c> if board setting is interactive, otherwise <c>false</c>.</param>
        public virtual void SetS7Connector(S7Connector connector, bool bInteractive, bool bUseComment)
        {
            SignalBase signal;
            int i;
            SignalBase[] signalsDevice = null;
            signal = null;

            string name = null;

            signalsDevice = this.signals;
            for (i = 0; i < signalsDevice.Length; i++)
            {
                signal = signalsDevice[i];

                name = signal.Name;
                bool store = signal.Active;
                (signal as IOperand).SetS7Connector(connector, bInteractive, bUseComment);
                if (!bInteractive)
                    signal.Active = store;
                signal.Name = name;
            }
        }
          
        #endregion
        
    }
}
