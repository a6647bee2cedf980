/*
 * Edits a lanrilio's settings through a tree whose nodes each carry a ViewPropertiesNode with its
 * own page control. LoadDatasource builds that node hierarchy, mirrors it into propTree and
 * selects the starting page; it must run before the dialog is shown, because Dispose and every
 * button handler rely on baseNode and the filled tree. Selecting a tree node docks that node's
 * page in the right pane. Apply saves every page, reassigns the lanrilio's Config and then
 * validates the pages. OK closes the dialog only when validation passes or Apply throws.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using qualelia.Utility;
using qualelia.View.Common;

using Crownwood.DotNetMagic.Controls;

namespace qualelia.View.GraphMan
{
  /// <summary>
  /// Summary description for PropertiesForm.
  /// </summary>
  internal partial class PropertiesForm : System.Windows.Forms.Form
  {
    public PropertiesForm()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
      SetupHelp();

  // Sizes the bottom pane so the button strip has equal space above and below btOk. Example:
  // Height 400, btOk.Top 8, btOk.Height 23, SplitterWidth 4 gives 400 - (16 + 23 + 4 + 1) = 356.
  rightPane.SplitterDistance = rightPane.Height - (btOk.Top*2 + btOk.Height + rightPane.SplitterWidth+1);
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if (components != null) 
        {
          components.Dispose();
        }
        DisposeControls(baseNode);
      }
      base.Dispose( disposing );
    }

    private void DisposeControls(qualelia.Client.View.IViewPreferencesNode node)
    {
      if (node==null)
        return;

      ViewPropertiesNode cl = node as ViewPropertiesNode;
      // The && order means PreferencesControl is read only after IsControlCreated is true; other
      // nodes are not disposed, but their children are still walked.
      if (cl != null && cl.IsControlCreated  && node.PreferencesControl != null && !node.PreferencesControl.IsDisposed)
        node.PreferencesControl.Dispose();

      foreach (qualelia.Client.View.IViewPreferencesNode n in node.Nodes)
        DisposeControls(n);
      
    }

    private GraphManager graphMan;
    private ViewPropertiesNode baseNode;

    public void LoadDatasource(GraphManager graphMan, object datasource)
    {
      this.graphMan = graphMan;
      baseNode = new ViewPropertiesNode(GraphManPropertiesTab.DisplayName, GraphManPropertiesTab.Image, typeof(GraphManPropertiesTab),
        graphMan, GraphManPropertiesTab.HelpTopic);

      //Add Graphs
      XAxis xAxis=null;
      ViewPropertiesNode xAxisNode=null;
      foreach (Graph graph in graphMan.Graphs)
      {
        // Axes are compared by reference against the previous graph only, so graphs share an
        // x-axis node only when they are adjacent in Graphs.
        if (graph.xAxis != xAxis)
        {
          xAxis = graph.xAxis;
          // A PlrXAxis gets the PlrXAxisPropertiesControl page; every other x-axis gets
          // XAxisPropertiesTab.
          xAxisNode = new ViewPropertiesNode(XAxisPropertiesTab.DisplayName, XAxisPropertiesTab.Image, 
            ((xAxis != null && xAxis is PlrXAxis) ? typeof(PlrXAxisPropertiesControl) : typeof (XAxisPropertiesTab)),
            xAxis, XAxisPropertiesTab.HelpTopic, false, graphMan.ViewHost);
          baseNode.Nodes.Add(xAxisNode);
        }

        // Numbering restarts under each x-axis node, so the third graph on an axis is named with
        // 3.
        string sName = qualelia.View.Properties.Resources.Recorder_Graph + " " + (xAxisNode.Nodes.Count+1).ToString();

        if (graph is Graph2D)
        {
          ViewPropertiesNode graphNode = new ViewPropertiesNode(sName, Graph2DPropertiesControl.Image,
            typeof(Graph2DPropertiesControl), graph, Graph2DPropertiesControl.HelpTopic, false, graphMan.ViewHost);
          xAxisNode.Nodes.Add(graphNode);

          ColorAxis colorAxis = ((Graph2D)graph).ColorAxis;
          graphNode.Nodes.Add(new ViewPropertiesNode(qualelia.View.Properties.Resources.Recorder_ColorAxis, Preferences.ImageList.Images[8],
            typeof(ColorAxisPropertiesControl), colorAxis, YAxisPropertiesTab.HelpTopic));

          // A 2D graph shows a colour axis node and only its first y-axis; other graphs get one
          // node per y-axis, numbered from 1.
          YAxis2D primYAxis = (YAxis2D)graph.yAxises[0];
          graphNode.Nodes.Add(new ViewPropertiesNode(qualelia.View.Properties.Resources.Recorder_YAxis,
            YAxis2DPropertiesTab.Image, typeof(YAxis2DPropertiesTab), primYAxis, YAxis2DPropertiesTab.HelpTopic, false, graphMan.ViewHost));
        }
        else
        {
          ViewPropertiesNode graphNode = new ViewPropertiesNode(sName, SignalPropertiesTab.Image,
            typeof(SignalPropertiesTab), graph, SignalPropertiesTab.HelpTopic, false, graphMan.ViewHost);
          xAxisNode.Nodes.Add(graphNode);

          int n = 1;
          foreach (YAxis yAxis in graph.yAxises)
          {
            graphNode.Nodes.Add(new ViewPropertiesNode(qualelia.View.Properties.Resources.Recorder_YAxis + " " + n.ToString(),
              YAxisPropertiesTab.Image, typeof(YAxisPropertiesTab), yAxis, YAxisPropertiesTab.HelpTopic, false, graphMan.ViewHost));
            n++;
          }
        }
      }

      // The printing node is always added last, after all axis nodes.
      PrintPropertiesNode printNode = new PrintPropertiesNode(qualelia.View.Properties.Resources.Printing,
        qualelia.View.Properties.Resources.img_print, graphMan.PrintConfig);
      baseNode.Nodes.Add(printNode);

      // Create the nodes
      CreateNodes(propTree.Nodes, baseNode);
      // Only an exact reference match on dataSource is selected; if nothing matches, no page is
      // shown until the user picks a node.
      SelectNode(propTree.Nodes, datasource);
      propTree.ExpandAll();
    }

    private void CreateNodes(NodeCollection nodes, qualelia.View.Common.IViewPropertiesNode propNode)
    {
      if (nodes == null)
        return;
      Node node = new Node();
      node.Text = propNode.NodeName;
      node.Image = propNode.NodeImage;
      node.Tag = propNode;
      foreach (qualelia.View.Common.IViewPropertiesNode childNode in propNode.Nodes)
      {
        CreateNodes(node.Nodes, childNode);
      }
      // Children are built before the node is added, so each subtree is complete when it joins the
      // collection.
      nodes.Add(node);
    }

    /// <summary>
    /// Searches depth-first and stops at the first match, returning true so callers higher up stop
    /// too.
    /// </summary>
    private bool SelectNode(NodeCollection nodes, object datasource)
    {
      if (nodes == null)
        return false;
      foreach (Node node in nodes)
      {
        ViewPropertiesNode propNode = node.Tag as ViewPropertiesNode;
        if (propNode != null && propNode.dataSource == datasource)
        {
          this.propTree.SelectedNode = node;
          return true;
        }
        else
        {
          if (SelectNode(node.Nodes, datasource))
            return true;
        }
      }
      return false;
    }

    private void propTree_AfterSelect(TreeControl tc, NodeEventArgs e)
    {
      qualelia.Client.View.IViewPreferencesNode node = e.Node.Tag as qualelia.Client.View.IViewPreferencesNode;
      if (node == null)
      {
        // Nodes without a page clear the pane instead of showing a stale page.
        rightPane.Panel1.Controls.Clear();
        return;
      }
      rightPane.Panel1.SuspendLayout();
      node.PreferencesControl.Dock = DockStyle.Fill;
      rightPane.Panel1.Controls.Add(node.PreferencesControl);
      // The new page is added before old ones are removed, so it ends up last. With one previous
      // page the count is 2, and a single pass removes index 0, leaving only the new page.
      for (int i = 0; i < rightPane.Panel1.Controls.Count - 1; i++)
        rightPane.Panel1.Controls.RemoveAt(0);
      rightPane.Panel1.ResumeLayout();
    }

    private void SaveNodes(NodeCollection nodes, bool bApplyToPreferences)
    {
      foreach (Node node in nodes)
      {
        IViewPropertiesNode propNode = node.Tag as IViewPropertiesNode;
        if (propNode != null)
        {
          propNode.SaveDatasource(bApplyToPreferences);
          // A child subtree is saved only when its parent node carries an IViewPropertiesNode.
          if (node.Nodes.Count > 0)
            SaveNodes(node.Nodes, bApplyToPreferences);
        }
      }
    }

    private bool ValidateNodes(NodeCollection nodes)
    {
      foreach (Node node in nodes)
      {
        IViewPropertiesValidateNode propNode = node.Tag as IViewPropertiesValidateNode;
        if (propNode != null && !propNode.ValidateData())
        {
          // Selects the first failing node so its page is shown, and stops checking the rest.
          node.Select();
          return false;
        }
        if (node.Nodes.Count > 0)
        {
          if (!ValidateNodes(node.Nodes))
            return false;
        }
      }		
      return true;
    }

    private bool Apply()
    {
      SaveNodes(propTree.Nodes, ckPreferences.Checked);

      if (ckPreferences.Checked)
        Preferences.SaveToRegistry();
      if (graphMan != null && !graphMan.IsDisposed)
      {
        // Assigning Config to itself runs the property's setter again once all pages have saved.
        graphMan.Config = graphMan.Config;
      }
      // Validation runs after saving, and its result alone decides whether OK may close.
      return ValidateNodes(propTree.Nodes);
    }

    private void btApply_Click(object sender, EventArgs e)
    {
      Apply();
    }

    private void btOk_Click(object sender, EventArgs e)
    {
      // A validation failure returns and keeps the dialog open; an exception is dropped and the
      // dialog still closes with OK.
      try
      {
        if (!Apply())
          return;
      }
      catch (Exception) // hide exceptions because we are closing anyway
      {
      }
      DialogResult = DialogResult.OK;
    }

    private void btCancel_Click(object sender, EventArgs e)
    {
      DialogResult = DialogResult.Cancel;
    }

#region Context Help
    protected HelpProvider helpProvider;
    protected void SetupHelp()
    {
      string ns = GraphManViewPlugin.DefaultHost.HelpNamespace;
      // With no help namespace, helpProvider stays null, so OnClosed has nothing to dispose.
      if (ns == "") return;

      helpProvider = new HelpProvider();
      helpProvider.HelpNamespace = ns;
      helpProvider.SetShowHelp(this,true);
      helpProvider.SetHelpNavigator(this, HelpNavigator.Topic);
      helpProvider.SetHelpKeyword(this, @"608.htm");

      // Shares the provider with all nodes through a static field, which OnClosed clears again.
      ViewPropertiesNode.HelpProvider = helpProvider;
    }

    protected override void OnClosed(EventArgs e)
    {
      if (helpProvider!=null)
      {
        helpProvider.Dispose();
        helpProvider = null;
        ViewPropertiesNode.HelpProvider = null;
      }
      base.OnClosed(e);
    }
#endregion
  }
}
