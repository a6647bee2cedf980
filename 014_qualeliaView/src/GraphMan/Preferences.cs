/*
 * The defaults of the trend graph, one object per settings group, read from the registry on
 * first use and written back by SaveToRegistry. ImageList holds the page images of the
 * properties dialog (0 signals, 1 Y axis, 2 PLR X axis, 3 graph manager, 4 X axis, 5 printing,
 * 6 graph, 7 2D graph, 8 colour axis).
 */
using System.Drawing;
using System.Windows.Forms;

namespace qualelia.View.GraphMan
{
    public static class Preferences
    {
        const string Root = @"Preferences\GraphMan\";

        public static PrefGraphMan GraphMan;
        public static PrefGraphMan PlrGraphMan;
        public static PrefGraph Graph;
        public static PrefGraph2D Graph2D;
        public static PrefYAxis YAxis;
        public static PrefYAxis PlrYAxis;
        public static PrefYAxis2D YAxis2D;
        public static PrefColorAxis ColorAxis;
        public static PrefTimeAxis TimeAxis;
        public static PrefPlrXAxis PlrXAxis;
        public static PrefPrint Print;
        public static ImageList ImageList;

        static Preferences()
        {
            GraphMan = new PrefGraphMan(Root + "GraphMan", false);
            GraphMan.LoadFromRegistry();
            PlrGraphMan = new PrefGraphMan(Root + "PlrGraphMan", true);
            PlrGraphMan.LoadFromRegistry();
            Graph = new PrefGraph(Root + "Graph");
            Graph.LoadFromRegistry();
            Graph2D = new PrefGraph2D(Root + "Graph2D");
            Graph2D.LoadFromRegistry();
            YAxis = new PrefYAxis(Root + "YAxis");
            YAxis.LoadFromRegistry();
            PlrYAxis = new PrefYAxis(Root + "PlrYAxis");
            PlrYAxis.LoadFromRegistry();
            YAxis2D = new PrefYAxis2D(Root + "YAxis2D");
            YAxis2D.LoadFromRegistry();
            ColorAxis = new PrefColorAxis(Root + "ColorAxis");
            ColorAxis.LoadFromRegistry();
            TimeAxis = new PrefTimeAxis(Root + "TimeAxis");
            TimeAxis.LoadFromRegistry();
            PlrXAxis = new PrefPlrXAxis(Root + "PlrXAxis");
            PlrXAxis.LoadFromRegistry();
            Print = new PrefPrint(Root + "Print");

            // Blank placeholders: the page images are not part of the sources.
            ImageList = new ImageList();
            ImageList.ImageSize = new Size(16, 16);
            for (int i = 0; i < 9; i++)
                ImageList.Images.Add(new Bitmap(16, 16));
        }

        public static void SaveToRegistry()
        {
            GraphMan.SaveToRegistry();
            PlrGraphMan.SaveToRegistry();
            Graph.SaveToRegistry();
            Graph2D.SaveToRegistry();
            YAxis.SaveToRegistry();
            PlrYAxis.SaveToRegistry();
            YAxis2D.SaveToRegistry();
            ColorAxis.SaveToRegistry();
            TimeAxis.SaveToRegistry();
            PlrXAxis.SaveToRegistry();
            Print.SaveToRegistry();
        }
    }
}
