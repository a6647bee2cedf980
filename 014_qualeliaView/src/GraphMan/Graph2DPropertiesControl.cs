/*
 * Edits the cross-profile checkbox and hosts a signal editor for either one open graph or the
 * default Graph2D preferences. LoadDatasource must run before SaveDatasource, because it sets
 * prefGraph and graph, which saving reads. In preferences mode graph stays null, so saving only
 * writes the checkbox into the preferences object and the signal editor is neither loaded nor
 * saved.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using qualelia.Client;
using qualelia.Client.View;
using qualelia.View.Common;
using DevExpress.Utils;
using System.Resources;
using qualelia.View.Properties;

namespace qualelia.View.GraphMan
{
    public partial class Graph2DPropertiesControl : UserControl, IViewPropertiesNode, IViewPreferencesNode
    {
        /// <summary>
        /// This class never adds to this list, so it stays empty unless code using Nodes fills it.
        /// </summary>
        private List<IViewPreferencesNode> nodes = new List<IViewPreferencesNode>();
        private bool bPreferences;

        private Signal2DPropertiesControl signalsCtrl;
        private Graph2D graph;
        private PrefGraph2D prefGraph;

        public Graph2DPropertiesControl(IViewHost host)
        {
            InitializeComponent();

            // The signal editor fills pnlSignals and receives the same datasource and save calls
            // as this control.
            signalsCtrl = new Signal2DPropertiesControl(host);
            signalsCtrl.Dock = DockStyle.Fill;
            pnlSignals.Controls.Add(signalsCtrl);
        }

        #region IViewPreferencesNode Members

        public void LoadDatasource(object datasource, bool bPreferences)
        {
            this.bPreferences = bPreferences;
            if (bPreferences)
            {
                // Preferences mode edits the shared preferences object itself, so the checkbox
                // change reaches the defaults when saved.
                prefGraph = Preferences.Graph2D;
                graph = null; //no file selected
            }
            else
            {
                graph = datasource as Graph2D;
                prefGraph = graph.Config2D;
                signalsCtrl.LoadDatasource(graph, bPreferences);
            }

            ckShowCrossProfile.Checked = prefGraph.ShowCrossProfile;
        }

        public void SaveDatasource(bool bApplyToPreferences)
        {
            prefGraph.ShowCrossProfile = ckShowCrossProfile.Checked;
            
            if (graph != null)
            {
                // Preferences get a clone, so the defaults and the graph do not share one settings
                // object.
                graph.Config2D = prefGraph;
                signalsCtrl.SaveDatasource(bApplyToPreferences);
                if (bApplyToPreferences)
                    Preferences.Graph2D = prefGraph.Clone();
            }
        }

        public string NodeName
        { get { return DisplayName; } }

        internal static string DisplayName
        { get { return Resources.Recorder_Graph2D; } }

        public System.Drawing.Image NodeImage
        { get { return Image; } }

        internal static System.Drawing.Image Image
        { get { return Preferences.ImageList.Images[7]; } }

        public Control PreferencesControl
        { get { return this; } }

        public List<IViewPreferencesNode> Nodes
        { get { return nodes; } }

        internal static string HelpTopic { get { return ""; } }

        #endregion
    }
}
