/*
 * Takes the place of a view that failed to load. It implements IView with a read-only text box
 * that shows the error and ignores loading, time, channel and drag calls. On save it writes back
 * the XML string it was built with, so the layout keeps the settings of the broken view.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using qualelia.Client.View;

namespace qualelia.View.Utility
{
    /// <summary>
    /// Stands in for a view that could not be created: shows the error and keeps the view's
    /// configuration, which it writes back unchanged when the layout is saved.
    /// </summary>
    public class ErrorView : IView
    {
        private readonly string viewType;
        /// <summary>
        /// Raw XML text that SaveToXml writes back exactly as given.
        /// </summary>
        private readonly string xml;
        private readonly TextBox textBox;
        private string viewName;

        public ErrorView(string message, string details, string viewType, string xml)
        {
            this.viewType = viewType;
            this.xml = xml;
            viewName = viewType;
            textBox = new TextBox();
            textBox.Multiline = true;
            textBox.ReadOnly = true;
            textBox.ScrollBars = ScrollBars.Both;
            textBox.ForeColor = Color.DarkRed;
            // Details, when present, follow the message after a blank line.
            textBox.Text = message + (string.IsNullOrEmpty(details) ? "" : Environment.NewLine + Environment.NewLine + details);
        }

        public Control MainControl { get { return textBox; } }

        public string ViewType { get { return viewType; } }

        public string ViewName { get { return viewName; } set { viewName = value; } }

        public bool Locked { get; set; }

        public bool Hidden { get; set; }

        public bool Realtime { get; set; }

        public TimeSpan UpdateTime { get { return TimeSpan.FromSeconds(1); } }

        public void AdvanceTime(long timeRef, bool bTimeResync) { }

        public void HandleBeginDrag() { }

        public void HandleEndDrag() { }

        /// <summary>
        /// Handlers are discarded, so these events are never raised.
        /// </summary>
        public event EventHandler BeginDrag { add { } remove { } }

        public event EventHandler EndDrag { add { } remove { } }

        public void OnChannelsUpdated() { }

        /// <summary>Writes the configuration the view was loaded from.</summary>
        public void SaveToXml(XmlTextWriter xmlOut)
        {
            if (!string.IsNullOrEmpty(xml))
                xmlOut.WriteRaw(xml);
        }

        /// <summary>
        /// Nothing is read here, so the saved configuration is always the string given to the
        /// constructor.
        /// </summary>
        public void LoadFromXml(XmlNode xmlIn) { }

        public void AddChannel(string id) { }

        public void GetChannels(List<string> channels) { }

        public void Dispose()
        {
            textBox.Dispose();
        }
    }
}
