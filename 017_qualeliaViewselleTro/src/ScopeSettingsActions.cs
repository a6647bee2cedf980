/*
 * Carries thirteen public bool flags, each false after construction, for code that receives an
 * instance to read; no member here acts on them.
 */
namespace qualelia.View.selleTro
{
    public class ScopeSettingsActions
    {
        public bool invalidateView;
        public bool invalidateChart;
        public bool invalidateManager;
        public bool doViewLayout;
        public bool doManagerLayout;
        public bool checkMemLength;
        public bool calcCurvePaintData;
        public bool updateOverview;
        public bool updateOverlays;
        public bool updateGrid;
        public bool updateGridData;
        public bool updateGridValues;
        public bool updateGridColumns;
    } 
}
