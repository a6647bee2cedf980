/*
 * Assembles the client window and routes user actions and host commands to the open views. The
 * constructor hands DoCommand to the host and docks the channel tree, a splitter and the tab
 * control. It also builds one View menu item per view type the loaded plug-ins offer, and starts a
 * 100 ms timer whose ticks push the server's latest time into real-time views. Each view lives in
 * its own tab page whose Tag points back to it. The Views list holds the same views in opening
 * order, which SaveLayout writes and LoadLayout restores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace qualelia.Client
{
    using qualelia.Client.View;

    /// <summary>The client's main window: the channel tree, a tab per view, the view and layout menus.</summary>
    public class MainForm : Form
    {
        private readonly ViewHost host;
        private readonly PluginManager plugins;
        private readonly TabControl tabs = new TabControl { Dock = DockStyle.Fill };
        private readonly Timer timer = new Timer { Interval = 100 };
        public readonly List<IView> Views = new List<IView>();

        public MainForm(ViewHost host, PluginManager plugins)
        {
            this.host = host;
            this.plugins = plugins;
            Text = "qualelia client - " + host.Connection.Manager.ServerName;
            Width = 1000;
            Height = 700;
            // Set before any view exists, so views created later can already reach Close,
            // GetLayouts and SwitchLayout through the host.
            host.CommandHandler = DoCommand;

            Control tree = host.CreateChannelTree().Control;
            tree.Dock = DockStyle.Left;
            tree.Width = 220;
            // Docking is laid out from the last added control back: the menu, added last, takes
            // the top strip and the tree takes the left edge. The splitter then sits beside the
            // tree, and the tabs, added first, fill what remains.
            Controls.Add(tabs);
            Controls.Add(new Splitter { Dock = DockStyle.Left });
            Controls.Add(tree);

            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem file = new ToolStripMenuItem("&File");
            file.DropDownItems.Add("&Load layout...", null, (s, e) => { using (OpenFileDialog d = new OpenFileDialog { Filter = "Layout|*.xml" }) if (d.ShowDialog(this) == DialogResult.OK) LoadLayout(d.FileName); });
            file.DropDownItems.Add("&Save layout...", null, (s, e) => { using (SaveFileDialog d = new SaveFileDialog { Filter = "Layout|*.xml" }) if (d.ShowDialog(this) == DialogResult.OK) SaveLayout(d.FileName); });
            file.DropDownItems.Add("&Print view...", null, (s, e) => { if (ActivePrintable != null) host.Print(ActivePrintable, ActiveView.ViewName, true); });
            file.DropDownItems.Add("E&xit", null, (s, e) => Close());
            ToolStripMenuItem views = new ToolStripMenuItem("&View");
            foreach (IViewPlugin plugin in plugins.Plugins)
                foreach (ViewInfo info in plugin.GetViews())
                {
                    // Each menu item's handler captures its own copy of the view type string.
                    string type = info.Type;
                    views.DropDownItems.Add(info.DisplayName, info.SmallImage, (s, e) => AddView(type));
                }
            views.DropDownItems.Add(new ToolStripSeparator());
            views.DropDownItems.Add("&Properties...", null, (s, e) => (ActiveView as IViewWithProperties)?.ShowProperties(this));
            views.DropDownItems.Add("&Close view", null, (s, e) => CloseView(ActiveView));
            menu.Items.Add(file);
            menu.Items.Add(views);
            MainMenuStrip = menu;
            Controls.Add(menu);

            timer.Tick += (s, e) => AdvanceTime();
            timer.Start();
        }

        public IView ActiveView { get { return tabs.SelectedTab == null ? null : tabs.SelectedTab.Tag as IView; } }

        /// <summary>What File > Print view prints: the active view, else its main control, as 016's PlrSurface prints its objects.</summary>
        public IPrintable ActivePrintable { get { return ActiveView as IPrintable ?? ActiveView?.MainControl as IPrintable; } }

        public IView AddView(string viewType)
        {
            IView view = plugins.CreateView(viewType, host);
            if (view == null)
                return null;
            if (view is ILicensedView licensed)
                licensed.Licensed = host.Connection.IsLicensed(licensed.RequiredLicense);
            if (string.IsNullOrEmpty(view.ViewName))
                view.ViewName = viewType;
            TabPage page = new TabPage(view.ViewName) { Tag = view };
            view.MainControl.Dock = DockStyle.Fill;
            page.Controls.Add(view.MainControl);
            tabs.TabPages.Add(page);
            tabs.SelectedTab = page;
            // A drag begun or ended in any view is passed to every open view, the sending view
            // included.
            view.BeginDrag += (s, e) => { foreach (IView v in Views) v.HandleBeginDrag(); };
            view.EndDrag += (s, e) => { foreach (IView v in Views) v.HandleEndDrag(); };
            Views.Add(view);
            return view;
        }

        public void CloseView(IView view)
        {
            // A view implementing IView2 can refuse through CanClose; it then keeps its tab and
            // stays in Views.
            if (view == null || (view is IView2 v2 && !v2.CanClose))
                return;
            // The view must have been added through AddView, which gives it a tab whose Tag is the
            // view.
            TabPage page = tabs.TabPages.Cast<TabPage>().First(p => p.Tag == view);
            // Mono's TabControl throws when the page it removes holds the focus (it enters the tabs with that page
            // still selected): the focus goes to the tabs first
            if (page.ContainsFocus)
                tabs.Focus();
            tabs.TabPages.Remove(page);
            Views.Remove(view);
            view.Dispose();
        }

        /// <summary>Moves each real-time view to the newest time the server sent.</summary>
        public void AdvanceTime()
        {
            long now = host.Connection.LastServerTime;
            // Iterates over a copy, so views opened or closed during AdvanceTime do not disturb
            // the loop. Nothing moves while LastServerTime is still 0, before any data has
            // arrived.
            foreach (IView view in Views.ToArray())
                if (view.Realtime && now > 0)
                    view.AdvanceTime(now, false);
        }

        public void SaveLayout(string fileName)
        {
            using (XmlTextWriter w = new XmlTextWriter(fileName, Encoding.UTF8))
            {
                w.Formatting = Formatting.Indented;
                w.WriteStartDocument();
                w.WriteStartElement("Layout");
                // Each view writes its own settings inside its View element, after the type and
                // name attributes that LoadLayout reads back.
                foreach (IView view in Views)
                {
                    w.WriteStartElement("View");
                    w.WriteAttributeString("type", view.ViewType);
                    w.WriteAttributeString("name", view.ViewName);
                    view.SaveToXml(w);
                    w.WriteEndElement();
                }
                w.WriteEndElement();
                w.WriteEndDocument();
            }
        }

        public void LoadLayout(string fileName)
        {
            // Views that refuse to close stay open, and the loaded views are added after them.
            foreach (IView view in Views.ToArray())
                CloseView(view);
            XmlDocument doc = new XmlDocument();
            doc.Load(fileName);
            foreach (XmlElement node in doc.SelectNodes("/Layout/View"))
            {
                // AddView selects the new tab, so SelectedTab below is this view's page; a type
                // that no loaded plug-in offers is skipped.
                IView view = AddView(node.GetAttribute("type"));
                if (view == null)
                    continue;
                view.LoadFromXml(node);
                // The saved name is applied after LoadFromXml, so it replaces any name the view
                // set while loading.
                view.ViewName = node.GetAttribute("name");
                tabs.SelectedTab.Text = view.ViewName;
            }
        }

        private object DoCommand(HostCommand command, object argument)
        {
            switch (command)
            {
                case HostCommand.Close:
                    Close();
                    return null;
                case HostCommand.GetLayouts:
                    // Returns the full paths of every .xml file in the current working directory,
                    // which need not be the program's folder.
                    return System.IO.Directory.GetFiles(Environment.CurrentDirectory, "*.xml");
                case HostCommand.SwitchLayout:
                    LoadLayout((string)argument);
                    return null;
            }
            return null;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The timer stops before the views are disposed, so no later tick reaches a disposed
            // view.
            timer.Stop();
            foreach (IView view in Views.ToArray())
                view.Dispose();
            base.OnFormClosed(e);
        }
    }
}
