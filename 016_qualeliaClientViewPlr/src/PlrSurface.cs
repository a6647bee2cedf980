/*
 * A user control that hosts a fixed-size panel inside a PlrScrollPanel; each view's main control
 * goes onto that panel, tagged with its IView so it can be mapped back. It owns a PlrSettings and
 * a PrintSettings and pushes them onto the panel through ApplySettings at construction, after an
 * XML load and after the properties dialog saves. Design mode starts on load when
 * InitialDesignMode is set, from the context menu or from Ctrl+D, and is stopped when the control
 * is disposed; OnStopDesign copies the panel size chosen there back into the settings. For
 * printing it draws the background first, either a tiled image or the print color, then each
 * visible view scaled into the print rectangle.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

using qualelia.View.Utility;
using qualelia.Client.View.Plr.ViewObjects;
using qualelia.Client.View.Plr.Designer;
using qualelia.Client.View.Plr.Properties;
using System.Collections.Generic;
using System.ComponentModel;

namespace qualelia.Client.View.Plr
{
    internal class PlrSurface : System.Windows.Forms.UserControl, IPrintable
    {
        private PlrView plrView;
        private Panel plrPanel;
        private PlrScrollPanel scrollPanel;
        private ContextMenuStrip contextMenu;
        private PlrSettings settings;
        private PlrSettings.PrintSettings printSettings;

        /// <summary>
        /// Read only in OnLoad, so it must be set before the control is first loaded to have any
        /// effect.
        /// </summary>
        public bool InitialDesignMode = true;
        public PlrSurface(PlrView plrView)
        {
            this.plrView = plrView;

            scrollPanel = new PlrScrollPanel();
            Controls.Add(scrollPanel);

            settings = new PlrSettings();
            printSettings = new PlrSettings.PrintSettings();

            plrPanel = new Panel();
            plrPanel.Location = new Point(0, 0);
            ApplySettings(plrPanel);

            plrPanel.MouseDown += new MouseEventHandler(plrPanel_MouseDown);

            scrollPanel.Controls.Add(plrPanel);

            CreateContextMenu();
            plrPanel.ContextMenuStrip = contextMenu;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Runs only when disposing managed resources, not from a finalizer, where plrView
                // may already be gone.
                plrView.Designer.StopDesign();
            }
            base.Dispose(disposing);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (InitialDesignMode)
            {
                plrView.Designer.StartDesign(plrPanel, scrollPanel, this);
            }
        }



        public PlrView PlrView
        {
            get
            {
                return plrView;
            }
        }

        public void AddView(IView view)
        {
            // add to viewPanel
            Control viewCtrl = view.MainControl;
            // The Tag lets GetViewFromControl map a panel child back to its view; RemoveView does
            // not clear it.
            viewCtrl.Tag = view;
            plrPanel.Controls.Add(viewCtrl);
        }
        public void RemoveView(IView view)
        {
            plrPanel.Controls.Remove(view.MainControl);
        }

        public static IView GetViewFromControl(Control viewCtrl)
        {
            // Returns null for any control whose Tag is not an IView, such as one not added
            // through AddView.
            return (viewCtrl.Tag as IView);
        }

        private void CreateContextMenu()
        {
            contextMenu = new ContextMenuStrip();

            ToolStripMenuItem miDesignMode = (contextMenu.Items.Add(Resources.Menu_DesignMode, Resources.DesignMode, new EventHandler(OnChangeDesignMode)) as ToolStripMenuItem);
            // The same Ctrl+D key is also handled in ProcessCmdKey.
            miDesignMode.ShortcutKeys = Keys.D | Keys.Control;
            contextMenu.Items.Add(Resources.Properties + "...", Resources.ShowProperties, new EventHandler(OnShowProperties));
        }

        void OnChangeDesignMode(object sender, EventArgs e)
        {
            plrView.Designer.StartDesign(plrPanel, scrollPanel, this);
        }

        void OnShowProperties(object sender, EventArgs e)
        {
            ShowProperties(new EventHandler(OnApplyProperties));
        }

        public void ShowProperties(EventHandler applyHandler)
        {
            GenericViewProperties viewProperties = new GenericViewProperties();
            IViewPreferencesNode plrNode = viewProperties.AddNode(Resources.PlrDescription, Resources.plr_small, new PlrSettingsControl(settings), null);

            // Add a node to customize the print output.
            plrNode.Nodes.Add(new PrintPropertiesNode(printSettings));

            // The handler is attached only while the modal dialog is open and removed afterwards,
            // so showing the dialog again does not stack subscriptions.
            viewProperties.Save += applyHandler;
            ViewPropertiesForm propsForm = new ViewPropertiesForm(viewProperties);
            propsForm.ShowDialog(this);
            propsForm.Dispose();
            viewProperties.Save -= applyHandler;

        }

        private void OnApplyProperties(object sender, EventArgs e)
        {
            ApplySettings(plrPanel);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // 0x100 is the Win32 WM_KEYDOWN message. Ctrl+D enters design mode only when it is not
            // already active, and returning true consumes the key.
            if (msg.Msg == 0x100 && !plrView.Designer.IsInDesignMode && keyData == (Keys.D | Keys.Control))
            {
                OnChangeDesignMode(this, EventArgs.Empty);
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        public bool Locked
        {
            set
            {
                // Only the context menu is affected; ProcessCmdKey does not read this state.
                contextMenu.Enabled = !value;
            }
        }

        /// <summary>
        /// Only the stored settings change; the panel keeps its current size until ApplySettings
        /// runs again.
        /// </summary>
        public void UpdateSize(Size newSize)
        {
            settings.Size = newSize;
        }

        // Save/Load settings
        public void SaveToXml(XmlTextWriter xmlOut)
        {
            // Writes the "Surface" element and then the "Printing" element side by side, which is
            // why LoadFromXml reads both from the same parent.
            settings.SaveToXml(xmlOut);
            printSettings.SaveToXml(xmlOut);
        }

        public void LoadFromXml(XmlElement parentNode)
        {
            settings.LoadFromXml(parentNode);
            printSettings.LoadFromXml(parentNode);
            ApplySettings(plrPanel);
        }

        // Apply settings 
        public void ApplySettings(Control panel)
        {
            // The image is shown only when it is both enabled and actually loaded; any failure
            // while assigning it leaves the panel with its plain color.
            panel.Size = settings.Size;
            panel.BackColor = settings.BackColor;

            try
            {
                if (settings.UseBackgroundImage && settings.BackgroundImage != null)
                {
                    panel.BackgroundImage = settings.BackgroundImage;
                }
                else
                {
                    panel.BackgroundImage = null;
                }
            }
            catch (Exception)
            {
                panel.BackgroundImage = null;
            }
        }

        public void OnStopDesign()
        {
            // Captures the size the panel was given in design mode, so the next SaveToXml or
            // SaveToRegistry keeps it.
            settings.Size = plrPanel.Size;
        }

        private void plrPanel_MouseDown(object sender, MouseEventArgs e)
        {
            plrPanel.Focus();
        }

        #region IPrintable Members

        public Size PixelSize
        {
            get { return plrPanel.ClientSize; }
        }

        public void Print(Graphics printGfx, Rectangle printRect)
        {
            // Draw tiled version of background picture when present;
            // otherwise use background color.

            if (settings.UseBackgroundImage && settings.BackgroundImage != null)
            {
                // The ratios count how many image tiles fit across the panel. Example: panel width
                // 640, image width 200, so xRatio is 3.2; with a print width of 1600 each tile is
                // 500 wide, the loop runs px 0 to 3, and the fourth tile is cut off by the clip.
                double xRatio = (double)plrPanel.Width / settings.BackgroundImage.Width;
                double yRatio = (double)plrPanel.Height / settings.BackgroundImage.Height;

                SizeF pageSize = new SizeF((float)(printRect.Width / xRatio), (float)(printRect.Height / yRatio));
                // The saved state restores the clip after tiling, so the clip that intersects with
                // printRect does not carry over into the per-view drawing.
                GraphicsState tileState = printGfx.Save();
                printGfx.SetClip(printRect, CombineMode.Intersect);
                for (int px = 0; px < xRatio; px++)
                {
                    for (int py = 0; py < yRatio; py++)
                    {
                        RectangleF pageRect = new RectangleF(printRect.X + px * pageSize.Width, printRect.Y + py * pageSize.Height, pageSize.Width, pageSize.Height);
                        printGfx.DrawImage(settings.BackgroundImage, pageRect);
                    }
                }
                printGfx.Restore(tileState);
            }
            else
            {
                // Uses the print color, not settings.BackColor, so the printed background can
                // differ from the screen.
                SolidBrush brush = new SolidBrush(printSettings.BackColor);
                printGfx.FillRectangle(brush, printRect);
                brush.Dispose();
            }

            // root for all visible controls
            ProportionalPrintLayout layout = new ProportionalPrintLayout(plrPanel.ClientRectangle, printRect);

            // Background of ViewObjects should be transparent for print.
            // All other controls are drawn using PrintableControlImage.

            bool needPanelBackgroundReset = false;
            // While any view is a CommandButtonViewObject, the panel's screen color is temporarily
            // replaced by the print color and reset at the end.
            if (plrView.ViewInstances.Exists(delegate(PlrView.ViewInstance v)
            {
                return (v.View is CommandButtonViewObject);
            }
            ))
            {
                plrPanel.BackColor = printSettings.BackColor;
                needPanelBackgroundReset = true;
            }



            // Iterates a reversed copy, so instances are drawn from last to first while
            // ViewInstances itself is left unchanged.
            List<PlrView.ViewInstance> copy = new List<PlrView.ViewInstance>(plrView.ViewInstances);
            copy.Reverse();
            foreach (PlrView.ViewInstance item in copy)
            {
                IPrintable printableView = null;
                if (!item.View.Hidden)
                {
                    // find rectangle of normal control
                    Rectangle controlRect = layout.GetRectangle(item.View.MainControl.Bounds);

                    // SetClip replaces the clip, so each view is confined to its own scaled
                    // rectangle.
                    printGfx.SetClip(controlRect);

                    // draw view in that rectangle
                    printableView = item.View as IPrintable;

                    // otherwise, print a control
                    if (printableView == null)
                    {
                        // Fallback order: the view itself if it is IPrintable, then its main
                        // control if visible and IPrintable, otherwise a PrintableControlImage of
                        // the control.
                        if (item.View.MainControl.Visible)
                            printableView = item.View.MainControl as IPrintable;
                        if (printableView == null)
                            printableView = new PrintableControlImage(item.View.MainControl);
                    }
                    printableView.Print(printGfx, controlRect);
                }
            }

            // Restores the screen color changed above; the clip from the last view is left on
            // printGfx.
            if (needPanelBackgroundReset)
                plrPanel.BackColor = settings.BackColor;

        }

        #endregion
    }
}
