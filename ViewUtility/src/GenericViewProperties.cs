/*
 * Holds a view's preference pages as a tree of nodes and forwards the dialog's load, save, cancel
 * and close calls to them. Nodes come from AddNode, either with a ready control or with a page
 * type whose control is built on first use. GetPages walks the tree depth first, parents before
 * children, and decides whether such pages may be built. Save and Close are raised after every
 * page has handled the call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using qualelia.Client.View;

namespace qualelia.View.Utility
{
    /// <summary>
    /// A tree of property pages. Load, save, cancel and close are passed to every page that is
    /// an <see cref="IViewPropertyControl"/>; Save and Close are raised after the pages have run.
    /// </summary>
    public class GenericViewProperties : IViewPreferences2
    {
        private List<IViewPreferencesNode> nodes = new List<IViewPreferencesNode>();

        public event EventHandler Save;
        public event EventHandler Close;

        public List<IViewPreferencesNode> Nodes
        {
            get { return nodes; }
        }

        /// <summary>
        /// Adds a page created from pageType with the given constructor arguments below parent
        /// (or at the top when parent is null).
        /// </summary>
        public IViewPreferencesNode AddNode(string name, Image image, IViewPreferencesNode parent, Type pageType, params object[] ctorArgs)
        {
            // The page is built by reflection, with the constructor that matches ctorArgs, only
            // when it is first needed.
            return Add(new DynamicViewPropertiesNode(name, image, pageType, ctorArgs), parent);
        }

        public IViewPreferencesNode AddNode(string name, Image image, Control page, IViewPreferencesNode parent)
        {
            return Add(new GenericViewPropertiesNode(name, image, page), parent);
        }

        private IViewPreferencesNode Add(IViewPreferencesNode node, IViewPreferencesNode parent)
        {
            // A null parent adds the node at the top level.
            if (parent == null)
                nodes.Add(node);
            else
                parent.Nodes.Add(node);
            return node;
        }

        /// <summary>All page controls of the tree, each once, in tree order.</summary>
        private List<Control> GetPages(bool create)
        {
            List<Control> pages = new List<Control>();
            CollectPages(nodes, pages, create);
            return pages;
        }

        private static void CollectPages(List<IViewPreferencesNode> list, List<Control> pages, bool create)
        {
            if (list == null)
                return;
            foreach (IViewPreferencesNode node in list)
            {
                DynamicViewPropertiesNode dyn = node as DynamicViewPropertiesNode;
                // When create is false, pages never built are skipped, so they aren't built just
                // to be saved, cancelled, closed or disposed.
                if (create || dyn == null || dyn.IsCreated)
                {
                    Control c = node.PreferencesControl;
                    // A control shared by several nodes is handled only once.
                    if (c != null && !pages.Contains(c))
                        pages.Add(c);
                }
                CollectPages(node.Nodes, pages, create);
            }
        }

        public void LoadPreferences()
        {
            // Loading is the only call here that builds pages not yet built.
            foreach (Control c in GetPages(true))
            {
                IViewPropertyControl page = c as IViewPropertyControl;
                if (page != null)
                    page.LoadProperties();
            }
        }

        public void SavePreferences()
        {
            foreach (Control c in GetPages(false))
            {
                IViewPropertyControl page = c as IViewPropertyControl;
                if (page != null)
                    page.SaveProperties();
            }
            // Raised after all pages have saved.
            if (Save != null)
                Save(this, EventArgs.Empty);
        }

        public void CancelPreferences()
        {
            foreach (Control c in GetPages(false))
            {
                IViewPropertyControl page = c as IViewPropertyControl;
                if (page != null)
                    page.CancelProperties();
            }
        }

        public void ClosePreferences()
        {
            foreach (Control c in GetPages(false))
            {
                IViewPropertyControl page = c as IViewPropertyControl;
                if (page != null)
                    page.CloseProperties();
            }
            if (Close != null)
                Close(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            // Only pages that were built are disposed.
            foreach (Control c in GetPages(false))
                c.Dispose();
        }
    }
}
