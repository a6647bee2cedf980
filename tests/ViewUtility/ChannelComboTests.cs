/*
 * Tests the channel combo against a running server fixture. The fixture loads an IO configuration
 * with one QPanel input module, and a client ServerConnection connects to it over tcp. A
 * ChannelTreeCombobox on a shown form opens its drop-down through the protected ShowDropDown. The
 * test then checks that the popup sits directly under the combo and that a signal node's text is
 * painted. Selecting a module node must choose nothing and keep the popup open. Selecting a signal
 * node must set the value, raise ValueChanged and close the popup.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using qualelia.Client;
using qualelia.Client.View;
using qualelia.Tests.Server;
using qualelia.View.Utility;
using Xunit;

namespace qualelia.Tests.ViewUtility
{
    using ServerConnection = qualelia.Client.ServerConnection;

    /// <summary>The channel combo of the views' properties pages over the client's channel tree of a running server.</summary>
    [Collection("Server")]
    public class ChannelComboTests
    {
        private readonly ServerProcess server;

        /// <summary>
        /// xUnit passes in the ServerProcess shared by the "Server" collection.
        /// </summary>
        public ChannelComboTests(ServerProcess server)
        {
            this.server = server;
        }

        [Fact]
        public void ChannelTreeCombobox_DropsDownTheChannelTreeAndTakesTheChoice()
        {
            IPdaServerManager4 manager = server.Connect("admin", "");
            try
            {
                global::IoConfig config = new global::IoConfig();
                config.AddModule(config.CreateModule(global::DeviceType.QPanelInput));
                string xml = config.ToXmlString();
                Assert.True(((IIoManagerXml)manager).SetNewIOConfiguration(ref xml, new Validation()));
                using (ServerConnection connection = new ServerConnection())
                using (Form form = new Form())
                {
                    // The connection URL takes the fixture's port.
                    connection.Connect("tcp://127.0.0.1:" + server.Port + "/PdaServer", "admin", "");
                    ChannelTreeCombobox combo = new ChannelTreeCombobox(new ViewHost(connection));
                    combo.Tree.Filter = ChannelTreeFilter.Numeric;    // as the gauge pointer's page
                    form.Controls.Add(combo);
                    form.Show();
                    string newValue = null;
                    combo.ValueChanged += (s, e) => newValue = e.NewValue;

                    // ShowDropDown is protected on CustomCombo, so it is invoked by reflection.
                    typeof(CustomCombo).GetMethod("ShowDropDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(combo, null);
                    TreeView tree = (TreeView)combo.Tree.Control;
                    // Pumps the message queue so the popup is shown and laid out before being
                    // measured.
                    Application.DoEvents();
                    Assert.True(tree.Visible);
                    // The second child of the first module node is a signal node.
                    TreeNode node = tree.Nodes[0].Nodes[1];
                    Rectangle shown = tree.RectangleToScreen(node.Bounds);
                    // The popup's top must equal the screen y of the combo's bottom edge.
                    Assert.Equal(combo.PointToScreen(new Point(0, combo.Height)).Y, tree.TopLevelControl.Top);

                    // the node's text is painted on the screen
                    using (Bitmap screen = new Bitmap(shown.Width, shown.Height))
                    {
                        using (Graphics g = Graphics.FromImage(screen))
                            g.CopyFromScreen(shown.Location, Point.Empty, shown.Size);
                        bool painted = false;
                        for (int x = 0; x < screen.Width && !painted; x++)
                            for (int y = 0; y < screen.Height && !painted; y++)
                                painted = screen.GetPixel(x, y).GetBrightness() < 0.5f;
                        Assert.True(painted);
                    }

                    tree.SelectedNode = tree.Nodes[0];           // a module node chooses nothing
                    Assert.Null(newValue);
                    Assert.True(tree.Visible);
                    tree.SelectedNode = node;
                    Assert.Equal((string)node.Tag, combo.ChannelId);
                    Assert.Equal(combo.Value, newValue);
                    // A signal without a name shows its id, so the chosen value equals the node's
                    // Tag.
                    Assert.Equal((string)node.Tag, newValue);    // unnamed signals show their id
                    Assert.False(tree.Visible);                   // the drop-down closes on the choice
                }
            }
            finally
            {
                manager.Disconnect();
            }
        }
    }
}
