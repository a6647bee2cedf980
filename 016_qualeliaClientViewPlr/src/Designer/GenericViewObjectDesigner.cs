/*
 * Switches off drag-and-drop on a placed panel and every nested control, keeping each earlier
 * AllowDrop value so disposal can put it back. Initialize records and clears the flags, and the
 * drag overrides stop the base designer from reacting. Focus messages never reach the base
 * designer. The designer also offers one action list: name, location and size items that read the
 * control directly and write through the property system, and a properties action sent through the
 * menu command service.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using qualelia.Client.View.Plr.Properties;

namespace qualelia.Client.View.Plr.Designer
{
	#region internal class GenericViewObjectDesigner : ControlDesigner
	internal class GenericViewObjectDesigner : ControlDesigner
	{
	    private const int WM_SETFOCUS = 7;
	    private const int WM_KILLFOCUS = 8;
	    /// <summary>
	    /// Built on first use by ActionLists and null until then, so DoDefaultAction does nothing
	    /// before the designer has asked for the list.
	    /// </summary>
	    private System.ComponentModel.Design.DesignerActionListCollection actionLists;
        /// <summary>
        /// The panel's own AllowDrop from before Initialize cleared it; Dispose puts it back.
        /// </summary>
        private bool bSavedAllowDrop;
        /// <summary>
        /// AllowDrop values of nested controls, keyed by control; created only when the panel had
        /// children at Initialize, so Dispose reads null as nothing to restore.
        /// </summary>
        private System.Collections.Generic.Dictionary<Control, bool> savedAllowDrops;

		public GenericViewObjectDesigner() : base() {}

        public override System.ComponentModel.Design.DesignerActionListCollection ActionLists
        {
            get 
            {
                // Created once and cached, so every request returns the same collection holding
                // one action list.
                if (actionLists == null)
                {
                    actionLists = new DesignerActionListCollection();
                    actionLists.Add(new GenericViewObjectDesignerActionList(Component));
                }

                return actionLists; 
            }
        }

        /// <summary>
        /// Runs the same properties action the action list offers; index 0 is the only entry the
        /// getter ever adds.
        /// </summary>
        public override void DoDefaultAction()
        {
            if (actionLists != null)
                (actionLists[0] as GenericViewObjectDesignerActionList).OnShowProperties();
        }

	    public override void Initialize(IComponent component)
		{
            Control ctrl = component as Control;
            if (ctrl != null)
            {
                // Recorded before the flag is cleared; without this step Dispose would restore
                // false.
                bSavedAllowDrop = ctrl.AllowDrop;
                
                ctrl.AllowDrop = false;

                // A panel with no children leaves savedAllowDrops null.
                if (ctrl.Controls.Count > 0)
                {
                    savedAllowDrops = new System.Collections.Generic.Dictionary<Control, bool>();
                    SaveAllowDrops(ctrl.Controls);
                }

            }
            // Drag-and-drop is also turned off on the designer itself before base initialization
            // runs.
            this.EnableDragDrop(false);
            base.Initialize(component);
		}

        protected override void Dispose(bool disposing)
        {
            if (disposing && Control != null)
            {
                // Undoes Initialize: the panel's own flag first, then the nested controls, all
                // before the base designer is torn down.
                Control.AllowDrop = bSavedAllowDrop;

                if (savedAllowDrops != null)
                {
                    RestoreAllowDrops(Control.Controls);
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Depth-first walk that records and then clears AllowDrop on every descendant; a panel
        /// holding a group box with two buttons yields three entries.
        /// </summary>
        private void SaveAllowDrops(System.Windows.Forms.Control.ControlCollection controlCollection)
        {
            foreach (Control ctrl in controlCollection)
            {
                savedAllowDrops.Add(ctrl, ctrl.AllowDrop);
                ctrl.AllowDrop = false;

                if (ctrl.Controls.Count > 0)
                    SaveAllowDrops(ctrl.Controls);
            }
        }

        private void RestoreAllowDrops(System.Windows.Forms.Control.ControlCollection controlCollection)
        {
            bool bAllowDrop;

            foreach (Control ctrl in controlCollection)
            {
                // Controls added after Initialize have no entry and keep their current value, but
                // their children are still visited.
                if (savedAllowDrops.TryGetValue(ctrl, out bAllowDrop))
                {
                    ctrl.AllowDrop = bAllowDrop;
                }

                if (ctrl.Controls.Count > 0)
                    RestoreAllowDrops(ctrl.Controls);
            }
        }
		
		protected override void OnDragEnter(DragEventArgs de)
		{
			//do nothing, base class would set drag drop effect to none
			// we have disabled drag and drop in this control and its children
		}

		protected override void OnDragLeave(EventArgs e)
		{
			//do nothing, base class raises an invalid operation exception.
		}

        protected override void WndProc(ref Message m)
        {
            const int WM_SETFOCUS = 7;
            const int WM_KILLFOCUS = 8;

            if (m.Msg == WM_SETFOCUS || m.Msg == WM_KILLFOCUS)
            {
                // bugfix: IronPython designer widgets lose their ActiveControl and any other TabIndex referrals...
                // if we ignore the WM_KILLFOCUS message, the IronPython widgets can keep their focus.
                return;
            }

            base.WndProc(ref m);
        }
	}
	#endregion

	#region internal class GenericViewObjectDesignerActionList : DesignerActionList
	internal class GenericViewObjectDesignerActionList : DesignerActionList
	{
        private DesignerActionItemCollection actionItems;
        private Control control;

        /// <summary>
        /// The item list is fixed here; the properties action is added only if the view behind the
        /// control has properties at construction time.
        /// </summary>
        public GenericViewObjectDesignerActionList(System.ComponentModel.IComponent comp) : base(comp) 
        { 
            control = comp as Control;

            actionItems = new DesignerActionItemCollection();
            actionItems.Add(new DesignerActionPropertyItem("ViewName", Resources.Name));
            actionItems.Add(new DesignerActionPropertyItem("Location", Resources.Location));
            actionItems.Add(new DesignerActionPropertyItem("Size", Resources.Size));

            // Only add the action item when there are properties.
            if (PlrSurface.GetViewFromControl(control) is IViewWithProperties)
                actionItems.Add(new DesignerActionMethodItem(this, "OnShowProperties", Resources.ActionShowProperties, true));
        }

        public override DesignerActionItemCollection GetSortedActionItems()
        {
            return actionItems; 
        }

        /// <summary>
        /// Opens nothing itself; it invokes the global menu command, so the surface's handler for
        /// that command decides what appears, and nothing happens when no menu command service is
        /// available.
        /// </summary>
        public void OnShowProperties()
        {
            IMenuCommandService service = GetService(typeof(IMenuCommandService)) as IMenuCommandService;
            if (service != null)
                service.GlobalInvoke(PlrMenuCommands.ShowProperties);
        }

        /// <summary>
        /// Reads come straight from the control; writes go through SetProperty.
        /// </summary>
        public Size Size
        {
            get { return control.Size; }
            set { SetProperty("Size", value); }
        }

        public Point Location
        {
            get { return control.Location; }
            set { SetProperty("Location", value); }
        }

        /// <summary>
        /// Stored on the view object that the surface maps this control to, not on the control.
        /// </summary>
        public string ViewName
        {
            get
            {
                return (PlrSurface.GetViewFromControl(control).ViewName);
            }
            set
            {
                PlrSurface.GetViewFromControl(control).ViewName = value;
            }
        }

        /// <summary>
        /// Writing through the property descriptor rather than the control property lets the
        /// designer's component change handling see the edit; only Size and Location are passed
        /// here.
        /// </summary>
        private void SetProperty(string propertyName, object value)
        {
            PropertyDescriptor propTarget = TypeDescriptor.GetProperties(control)[propertyName];
            propTarget.SetValue(control, value);
        }
		
	};
	#endregion
}
