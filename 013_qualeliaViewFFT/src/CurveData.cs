/*
 * Bundles one curve's FFT result with its frequency step and the zone arrays for the X and Y axes.
 * All values are set once in the constructor and exposed only through getters, which return the
 * same arrays the caller passed in.
 */
using qualelia.FFT.Managed;

namespace qualelia.View.FFT
{
    class CurveData
    {
        qualelia.FFT.Managed.FFTResult result;
        double deltaFreq;
        ZoneData[] xZones;
        ZoneData[] yZones;

        public CurveData(FFTResult result, double deltaFreq, ZoneData[] xZones, ZoneData[] yZones)
        {
            this.result = result;
            this.deltaFreq = deltaFreq;
            this.xZones = xZones;
            this.yZones = yZones;
        }

        public FFTResult Result
        {
            get { return result; }
        }

        public double DeltaFreq
        {
            get { return deltaFreq; }
        }

        public ZoneData[] ZonesX
        {
            get { return xZones; }
        }

        public ZoneData[] ZonesY
        {
            get { return yZones; }
        }
    }
}
