using System.Collections.Generic;
using System.Drawing;

namespace qualelia.View.FFT
{
    /// <summary>
    /// This class containst a number of elements to transfer data from ViewFFT
    /// to the qualeliaVision ObserverPlugin. to be customizable, it does not 
    /// use the ViewFFT framework but uses custom lists to store information
    /// </summary>
    public class ObserverData
    {
        public ObserverData()
        {

        }

        public string spectrumId;

        public InputMode inputMode;

        public double delta;

        public double[] binValues;
        public double yMin;
        public double yMax;

        // calculate zones
        public Color color;

        public List<Color> zonesColor;
        public List<double> zonesMin;
        public List<double> zonesMax;

        // labels
        public List<int> labelIds;
        public List<double> labelValues;
    }
}
