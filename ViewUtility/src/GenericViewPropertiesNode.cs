using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using qualelia.Client.View;

namespace qualelia.View.Utility
{
    /// <summary>
    /// A properties tree node showing a given page control.
    /// </summary>
    public class GenericViewPropertiesNode : IViewPreferencesNode
    {
        private readonly string name;
        private readonly Image image;
        protected Control page;
        private readonly List<IViewPreferencesNode> nodes = new List<IViewPreferencesNode>();

        public GenericViewPropertiesNode(string name, Image image, Control page)
        {
            this.name = name;
            this.image = image;
            this.page = page;
        }

        public string NodeName { get { return name; } }

        public Image NodeImage { get { return image; } }

        public virtual Control PreferencesControl { get { return page; } }

        public List<IViewPreferencesNode> Nodes { get { return nodes; } }
    }

    /// <summary>
    /// A properties tree node whose page is created from its type and constructor arguments
    /// the first time it is needed.
    /// </summary>
    public class DynamicViewPropertiesNode : GenericViewPropertiesNode
    {
        private readonly System.Type pageType;
        private readonly object[] ctorArgs;

        public DynamicViewPropertiesNode(string name, Image image, System.Type pageType, object[] ctorArgs)
            : base(name, image, null)
        {
            this.pageType = pageType;
            this.ctorArgs = ctorArgs ?? new object[0];
        }

        public DynamicViewPropertiesNode(string name, Image image, System.Type pageType, object settings, IViewHost host)
            : this(name, image, pageType, new object[] { settings, host })
        {
        }

        public override Control PreferencesControl
        {
            get
            {
                if (page == null)
                    page = (Control)System.Activator.CreateInstance(pageType, ctorArgs);
                return page;
            }
        }

        /// <summary>True once the page has been created.</summary>
        public bool IsCreated { get { return page != null; } }
    }
}
