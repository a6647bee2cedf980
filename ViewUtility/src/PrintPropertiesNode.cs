/*
 * A preferences tree node, named "Printing" by default, whose page is a PrintColorControl over the
 * given settings. The page is created on first access and then reused, and the list of child nodes
 * starts empty.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using qualelia.Client.View;

namespace qualelia.View.Utility
{
    /// <summary>
    /// Properties tree node with the print colour page of a <see cref="PrintColorSettings"/>.
    /// </summary>
    public class PrintPropertiesNode : IPrintViewPrefNode
    {
        private readonly string name;
        private readonly Image image;
        private readonly PrintColorSettings settings;
        /// <summary>
        /// Created lazily by PreferencesControl, so every access returns the same page together
        /// with its edited state.
        /// </summary>
        private PrintColorControl control;
        private readonly List<IViewPreferencesNode> nodes = new List<IViewPreferencesNode>();

        public PrintPropertiesNode(PrintColorSettings settings)
            : this("Printing", null, settings)
        {
        }

        public PrintPropertiesNode(string name, Image image, PrintColorSettings settings)
        {
            this.name = name;
            this.image = image;
            this.settings = settings;
        }

        public string NodeName { get { return name; } }

        public Image NodeImage { get { return image; } }

        public Control PreferencesControl
        {
            get
            {
                if (control == null)
                    control = new PrintColorControl(settings);
                return control;
            }
        }

        public List<IViewPreferencesNode> Nodes { get { return nodes; } }

        /// <summary>
        /// Returns the settings' own list, so changes made through it reach the settings directly.
        /// </summary>
        public IList<PrintColor> PrintColors { get { return settings.PrintColors; } }
    }
}
