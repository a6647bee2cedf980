		/// <summary>
		/// Scaled signal with a drive number: its signal number divided by eight, so signal 17
		/// gives drive 2.
		/// </summary>
		[System.Serializable]
		public class ScaledAnalogChannel : ScaledSignal
		{
			public ScaledAnalogChannel(SignalLink signalLink, int num) : base(signalLink, num)
			{
			}

			public int Drive {
				get {
					return (int) (signalId.SignalNr / 8u);
				}
			}
		}
