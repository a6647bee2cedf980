/*
 * Covers two helpers. The first is the generic properties dialog, exercised with NumberPage, a
 * page that loads from and saves to a PageSettings given to it. The second is DynValue, which
 * follows a channel's newest value through a DelayProvider. That provider sits on a minimal Host
 * and Chan pair, and the test checks that the channel reference is released when the value becomes
 * static.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.View.Utility;
using Xunit;

namespace qualelia.Tests.ViewUtility
{
    using TimeRange = qualelia.Client.Data.TimeRange;

    public class PageSettings
    {
        public int Value = 1;
    }

    /// <summary>A property page as the views write them: edits a settings object given to its constructor.</summary>
    public class NumberPage : UserControl, IViewPropertyControl
    {
        public readonly NumericUpDown Editor = new NumericUpDown();
        private readonly PageSettings settings;
        public bool Closed;

        /// <summary>
        /// The dialog builds the page from the type passed to AddNode, handing it the settings
        /// object and the bool from that call.
        /// </summary>
        public NumberPage(PageSettings settings, bool defaults)
        {
            this.settings = settings;
            Controls.Add(Editor);
        }

        /// <summary>
        /// Copies the setting into the editor when the page is shown.
        /// </summary>
        public void LoadProperties() { Editor.Value = settings.Value; }
        /// <summary>
        /// Writes the editor back on OK. The cast drops any fraction.
        /// </summary>
        public void SaveProperties() { settings.Value = (int)Editor.Value; }
        public void CancelProperties() { }
        /// <summary>
        /// The test uses this flag to see that the dialog closed the page.
        /// </summary>
        public void CloseProperties() { Closed = true; }
    }

    public class ViewUtilityTests
    {
        // ---- properties dialog ----

        [Fact]
        public void PropertiesDialog_OkAppliesPageValuesAndRaisesSave()
        {
            PageSettings settings = new PageSettings { Value = 3 };
            GenericViewProperties props = new GenericViewProperties();
            // Registers the page by type together with the settings object it will be built with.
            IViewPreferencesNode node = props.AddNode("General", null, null, typeof(NumberPage), settings, false);
            int saves = 0, closes = 0;
            props.Save += delegate { saves++; };
            props.Close += delegate { closes++; };

            using (ViewPropertiesForm form = new ViewPropertiesForm(props))
            {
                // The node is selected before Show, so the page must already exist and be loaded
                // when the form opens.
                form.SelectNode(node);
                form.Show();
                NumberPage page = (NumberPage)node.PreferencesControl;
                Assert.Equal(3, (int)page.Editor.Value);          // page loaded from the settings
                Assert.Same(form, page.FindForm());               // and shown

                page.Editor.Value = 7;
                // OK must save the page, then raise Save and Close once each.
                form.AcceptButton.PerformClick();                 // OK

                Assert.Equal(7, settings.Value);
                Assert.Equal(1, saves);
                Assert.Equal(1, closes);
                Assert.True(page.Closed);
            }
        }

        // ---- dynamic values ----

        class Chan : IChannelInfo, IChannelData, IChannel
        {
            public float Value;
            public string Id { get; set; }
            public IChannel Channel { get { return this; } }
            public bool Valid { get; set; } = true;
            public IChannelData Data { get { return this; } }
            public IChannelData CloneData() { return this; }
            public IChannelDataIterator Read(ref TimeRange r) { throw new NotSupportedException(); }
            public int Timebase { get { return 1000; } }
            public TimeRange AvailableTimeRange { get { return new TimeRange(0, 50000); } }
            /// <summary>
            /// Only time 49000 yields Value: it lies one Timebase, 1000, before the end of
            /// AvailableTimeRange at 50000. Any other time gives NaN.
            /// </summary>
            public float GetValue(long t) { return t == 49000 ? Value : float.NaN; } // the latest sample only
            public string IdString { get { return Id; } }
            public string Name { get { return Id; } }
            public string Unit { get { return ""; } }
            public bool Digital { get { return false; } }
            public int ImageIndex { get { return 0; } }
            public string Comment1 { get { return ""; } }
            public string Comment2 { get { return ""; } }
            public int DataType { get { return 0; } }
        }

        class Host : IViewHost, IDataProvider
        {
            public Dictionary<string, Chan> Channels = new Dictionary<string, Chan>();
            public List<string> Removed = new List<string>();
            public ITimeSynchronizer TimeSynchronizer { get { return null; } }
            public IDataProvider DataProvider { get { return this; } }
            public ImageList GetChannelImageList() { return null; }
            public string GetChannelIdFromClipboard(IDataObject dataObject) { return null; }
            public void Style(object control) { }
            public string HelpNamespace { get { return ""; } }
            /// <summary>
            /// Looks each id up in Channels, so an unknown id throws KeyNotFoundException.
            /// </summary>
            public IChannelInfo[] AddReferences(string[] ids) { return Array.ConvertAll(ids, id => (IChannelInfo)Channels[id]); }
            /// <summary>
            /// Records released ids so the test can check the reference is dropped.
            /// </summary>
            public void RemoveReferences(string[] ids) { Removed.AddRange(ids); }
            public bool IsDigital(string id) { return false; }
        }

        [Fact]
        public void DynValue_FollowsChannelAndFallsBackToStaticValue()
        {
            Host host = new Host();
            host.Channels["A1"] = new Chan { Id = "A1", Value = 4.5f };
            DelayProvider provider = new DelayProvider(host);
            DynValueSettings s = new DynValueSettings(1.0);
            s.ChannelId = "A1";
            DynValue v = new DynValue();

            // Applying channel settings must succeed and read the channel's current 4.5 at once.
            Assert.True(v.ApplyConfiguration(s, provider, -1));
            Assert.Equal(4.5, v.CurrentValue);
            Assert.Equal("A1", v.ChannelId);

            host.Channels["A1"].Value = 6f;
            // UpdateValue returns true when the value changed, here from 4.5 to 6.
            Assert.True(v.UpdateValue(-1));
            Assert.Equal(6.0, v.CurrentValue);
            // A second call with the value unchanged returns false.
            Assert.False(v.UpdateValue(-1));

            // Switching the settings to static 2.0 must drop the channel id and release A1's
            // reference with the host.
            s.SetStatic(2.0);
            v.ApplyConfiguration(s, provider);
            Assert.Equal(2.0, v.CurrentValue);
            Assert.Null(v.ChannelId);
            Assert.Equal(new[] { "A1" }, host.Removed.ToArray());
        }

        // ---- Profiler ----

    }
}
