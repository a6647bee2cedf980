using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace qualelia.View.FFT
{
    internal struct BarBin
    {
        public double xCenter;  // centrum waarde over x (voor tooltips)
        public double y;        // y waarde (voor tooltips)

        public int pxX1;		// links (begin) bin
        public int pxX2;		// rechts (einde) bin
        public int pxY;			// y
        

        public BarBin(double xCenter, int pxX1, int pxX2, double y, int pxY)
        {
            this.xCenter = xCenter;
            this.pxX1 = pxX1;
            this.pxX2 = pxX2;
            this.y = y;
            this.pxY = pxY;
        }
    }

    internal struct PointBin
    {
        public double x;	// x waarde (voor tooltips)
        public double y;	// y waarde (voor tooltips)

        public int pxX;		// horizontale plaats
        public int pxY;

        public PointBin(double x, double y, int pxX, int pxY)
        {
            this.x = x;
            this.y = y;
            this.pxX = pxX;
            this.pxY = pxY;
        }
    }
}
