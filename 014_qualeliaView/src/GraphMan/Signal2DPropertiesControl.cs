/*
 * Signal page inside the 2D graph page: the signal grid of SignalPropertiesTab on the channels of
 * one Graph2D (vector channels get the vector channel filter there).
 */
using qualelia.Client.View;

namespace qualelia.View.GraphMan
{
    internal class Signal2DPropertiesControl : SignalPropertiesTab
    {
        public Signal2DPropertiesControl(IViewHost host) : base(host)
        {
        }

        public void LoadDatasource(Graph2D graph, bool bPreferences)
        {
            base.LoadDatasource(graph, bPreferences);
        }
    }
}
