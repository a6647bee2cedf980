/*
 * Tests load the FFT view plug-in through FakeHost, feed it a 125 Hz sine channel, and check
 * results and saved layouts. CreateView resolves the plug-in class from the assembly attribute and
 * creates an FFTView against the host. The live test steps time forward and pumps the message loop
 * until the view's NewResult event delivers bins, then compares the peak frequency. The layout
 * tests round-trip SaveToXml and LoadFromXml and expect the saved XML of a loaded copy to equal
 * its source. They also edit single elements, load an older element set, and change a preferences
 * default, restoring it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.View.FFT;
using Xunit;

namespace qualelia.Tests.FFT
{
    // The FFT view as the client gets it: plug-in class from the assembly attribute, a host with
    // one sine channel sampled every 1 ms, results read through the view's observer interface.
    public class ViewTests
    {
        const double Freq = 125.0;     // Hz

        static FakeHost SineHost()
        {
            FakeHost host = new FakeHost();
            // Timestamps are 100 ns ticks, so t * 1E-7 is seconds; the channel is 1 + 2 sin(2π ·
            // 125 · t).
            host.Functions["sine"] = t => (float)(1.0 + 2.0 * Math.Sin(2 * Math.PI * Freq * t * 1E-7));
            return host;
        }

        static IView CreateView(FakeHost host)
        {
            IViewPlugin2 plugin = host.Plugin(typeof(IObservedFFT).Assembly);
            // The plug-in's first view type must be FFTView, the name passed to CreateView.
            Assert.Equal("FFTView", plugin.GetViews()[0].Type);
            return plugin.CreateView("FFTView", host);
        }

        [Fact]
        public void LiveSpectrumOfASineHasItsPeakAtItsFrequencyAndSurvivesALayout()
        {
            FakeHost host = SineHost();
            using (Form form = new Form { Size = new Size(600, 400) })
            using (IView view = CreateView(host))
            {
                // Docked in a shown form so the view gets a real size and can paint.
                view.MainControl.Dock = DockStyle.Fill;
                form.Controls.Add(view.MainControl);
                form.Show();
                ObserverData result = null;
                ((IObservedFFT)view).NewResult += d => result = d;
                view.AddChannel("sine");
                view.Realtime = true;

                long t = 0;
                // Gives up after 20 s of wall time, in which case result stays null and the assert
                // fails.
                DateTime until = DateTime.Now.AddSeconds(20);
                while (result == null && DateTime.Now < until)
                {
                    // Each step announces time t to the view, then sleeps and pumps the message
                    // queue.
                    view.AdvanceTime(t, false);
                    t += 1000000;   // 100 ms of data per step
                    Thread.Sleep(20);
                    Application.DoEvents();
                }
                Assert.NotNull(result);
                int peak = 0;
                for (int i = 1; i < result.binValues.Length; i++)
                    if (result.binValues[i] > result.binValues[peak]) peak = i;
                // The peak line times the line spacing delta must round to 125 Hz (precision 0).
                Assert.Equal(Freq, peak * result.delta, 0);
                form.Refresh();     // paints the spectrum (GDI+ and the gdi32 pass)

                // save in a layout and load it into a new view
                string xml = FakeHost.Save(view);
                using (IView copy = CreateView(host))
                {
                    copy.LoadFromXml(FakeHost.Node(xml));
                    List<string> channels = new List<string>();
                    copy.GetChannels(channels);
                    Assert.Contains("sine", channels);
                    Assert.Equal(xml, FakeHost.Save(copy));
                }
            }
        }

        /// <summary>
        /// Layout of a view holding only the sine channel, saved before the view is disposed.
        /// </summary>
        static string SavedLayout(FakeHost host)
        {
            using (IView view = CreateView(host))
            {
                view.AddChannel("sine");
                return FakeHost.Save(view);
            }
        }

        [Fact]
        public void ValueAxisPositionSurvivesALayout()
        {
            FakeHost host = SineHost();
            // Flips the value axis position from 0 to 1 in the saved text; the Contains check
            // proves the replacement matched.
            string xml = SavedLayout(host).Replace("<position>0</position><mode>", "<position>1</position><mode>");
            Assert.Contains("<position>1</position><mode>", xml);
            using (IView copy = CreateView(host))
            {
                copy.LoadFromXml(FakeHost.Node(xml));
                Assert.Equal(xml, FakeHost.Save(copy));
            }
        }

        [Fact]
        public void LayoutWithoutTickAxisLoadsOnTheMainAxis()
        {
            FakeHost host = SineHost();
            string xml = SavedLayout(host);
            using (IView copy = CreateView(host))
            {
                // With the tickGenerator element removed, the copy must still save the original
                // XML, which contains it as True.
                copy.LoadFromXml(FakeHost.Node(xml.Replace("<tickGenerator>True</tickGenerator>", "")));
                Assert.Equal(xml, FakeHost.Save(copy));
            }
        }

        [Fact]
        public void GeneralDefaultsPageSetsTheMarkersOfNewViews()
        {
            FakeHost host = SineHost();
            IViewPlugin2 plugin = host.Plugin(typeof(IObservedFFT).Assembly);
            // Reads harmonicAbove from the Markers element of a newly created view's saved layout.
            Func<string> harmonicsOfNewView = () =>
            {
                using (IView view = CreateView(host))
                    return FakeHost.Node(FakeHost.Save(view)).SelectSingleNode("//Markers/harmonicAbove").InnerText;
            };
            Action<int> setDefault = above =>
            {
                // Loads the preferences, sets the udHarmAbove control on the first page and saves;
                // views created afterwards are expected to pick up the value.
                IViewPreferences prefs = plugin.GetPreferences(host);
                prefs.LoadPreferences();
                Control general = prefs.Nodes[0].PreferencesControl;
                ((NumericUpDown)general.Controls.Find("udHarmAbove", true)[0]).Value = above;
                prefs.SavePreferences();
                prefs.Dispose();
            };
            // The current default is read first, changed to a different value (4 if it is already
            // 3, otherwise 3), and restored in finally.
            int old = int.Parse(harmonicsOfNewView());
            try
            {
                setDefault(old == 3 ? 4 : 3);
                Assert.Equal(old == 3 ? "4" : "3", harmonicsOfNewView());
            }
            finally
            {
                setDefault(old);
            }
        }

        [Fact]
        public void OldFormatLayoutLoads()
        {
            FakeHost host = SineHost();
            using (IView view = CreateView(host))
            {
                // Older element names: nrBins, component, acquisitionType, and overlapValue given
                // in percent.
                view.LoadFromXml(FakeHost.Node(
                    "<View><FFTView><Channel Id=\"sine\" /><nrBins>2048</nrBins><component>1</component>" +
                    "<acquisitionType>1</acquisitionType><overlapValue>25</overlapValue></FFTView></View>"));
                List<string> channels = new List<string>();
                view.GetChannels(channels);
                Assert.Equal(new[] { "sine" }, channels.ToArray());
                XmlNode saved = FakeHost.Node(FakeHost.Save(view));
                // Saving writes version 2, with resData holding the nrBins value and the 25 %
                // overlap as the fraction 0.25.
                Assert.Equal("2", saved.SelectSingleNode("//version").InnerText);
                Assert.Equal("2048", saved.SelectSingleNode("//resData").InnerText);
                Assert.Equal("0.25", saved.SelectSingleNode("//overlap").InnerText);
            }
        }
    }
}
