    /// <summary>
    /// Scaled signal type that adds nothing, passing link and number straight to the base.
    /// </summary>
    [System.Serializable]
    public class SlaveSignal2 : ScaledSignal
    {
        public SlaveSignal2(SignalLink signalLink, int num) : base(signalLink, num)
        {
        }
    }
