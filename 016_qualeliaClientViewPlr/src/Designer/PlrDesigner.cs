/*
 * Swaps a live view control for a Windows Forms design surface and back again. StartDesign builds
 * the surface, registers menu, toolbox, naming, serialization, undo and option services, moves
 * every child of the original control into the surface's root UserControl, and puts the surface
 * view into the parent in place of the original. StopDesign undoes these steps and re-sorts the
 * view list to match child order. While designing, component add and remove events keep the
 * PlrView's view list in step with the surface. Menu commands handle delete, clipboard copy and
 * paste, undo, properties and the toolbox, whose placement and visibility persist through
 * SaveToXml and LoadFromXml.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.ComponentModel.Design;

using qualelia.Client.View.Plr.Utility;

namespace qualelia.Client.View.Plr.Designer
{
	internal class PlrDesigner
	{
		#region Members

		/// <summary>
		/// Passing true to the base constructor lets events this behavior does not handle fall
		/// through to the next behavior, so only double-clicks are redirected to the ShowProperties
		/// command through the global menu command service.
		/// </summary>
		private class ShowPropertiesBehavior : System.Windows.Forms.Design.Behavior.Behavior
		{
			private System.ComponentModel.Design.IMenuCommandService mcs;
			public ShowPropertiesBehavior(System.Windows.Forms.Design.Behavior.BehaviorService bh, System.ComponentModel.Design.IMenuCommandService mcs)
				: base(true, bh)
			{
				this.mcs = mcs;
			}

			public override bool OnMouseDoubleClick(System.Windows.Forms.Design.Behavior.Glyph g,
																							System.Windows.Forms.MouseButtons button, System.Drawing.Point mouseLoc)
			{
				return mcs.GlobalInvoke(PlrMenuCommands.ShowProperties);
			}
		}

		private PlrView plrView;
		private System.ComponentModel.Design.DesignSurface designSurface;
		private System.ComponentModel.Design.IDesignerHost dh;
		private PlrToolbox toolbox;
		private System.ComponentModel.Design.MenuCommandService menuService;
		private PlrUndoEngine undoEngine;
		private PlrDesignerToolbar designToolBar;
		private PlrLayoutCommands layoutCommands;

		/// <summary>
		/// Kept by StartDesign so that StopDesign can move the children back and put this control
		/// back into the same parent.
		/// </summary>
		System.Windows.Forms.Control originalControl;
		System.Windows.Forms.Control parentControl;
		PlrScrollPanel menuHandlerControl;

		/// <summary>
		/// Holds the serialized toolbox window state, written when the toolbox is hidden; while it
		/// is empty, ShowToolbox places the toolbox at a default position instead.
		/// </summary>
		string toolboxFormState = "";
		bool toolboxVisible = true;
		#endregion

		public PlrDesigner(PlrView plrView)
		{
			this.plrView = plrView;
		}

		/// <summary>
		/// Design mode is defined only by designSurface being non-null; StartDesign sets it and
		/// StopDesign clears it, which also makes repeated calls to either method return early.
		/// </summary>
		public bool IsInDesignMode
		{
			get { return designSurface != null; }
		}

		public System.ComponentModel.Design.IDesignerHost DesignerHost
		{
			get { return dh; }
		}

		/// <summary>
		/// The original control must already have a parent, because the surface view takes its
		/// place in that parent's control collection.
		/// </summary>
		public void StartDesign(System.Windows.Forms.Control originalControl, PlrScrollPanel menuHandlerControl, System.Windows.Forms.Control toolbarParent)
		{
			if (designSurface != null) return;

			this.originalControl = originalControl;
			parentControl = originalControl.Parent;
			this.menuHandlerControl = menuHandlerControl;

			designSurface = new PlrDesignSurface();
			// The host is fetched before AddServices because every service is registered on it.
			dh = designSurface.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) as System.ComponentModel.Design.IDesignerHost;
			AddServices();

			//	creating the base component in designer
			designSurface.BeginLoad(typeof(System.Windows.Forms.UserControl));

			//	getting the newly created UserControl and its parent Control
			System.Windows.Forms.Control rootView = designSurface.View as System.Windows.Forms.Control;
			// The root UserControl exists only after BeginLoad has created it from the given type.
			System.Windows.Forms.UserControl root = dh.RootComponent as System.Windows.Forms.UserControl;
			root.Size = originalControl.Size;

			//	transforming the designers control and moving all its childcontrols into the newly created UserControl
			root.Location = new System.Drawing.Point(0, 0);
			root.BackColor = originalControl.BackColor;
			root.BackgroundImage = originalControl.BackgroundImage;
			root.BackgroundImageLayout = originalControl.BackgroundImageLayout;
			// The count is read once and index 0 is taken each pass because setting Parent removes
			// the child from originalControl and shifts the rest down; with three children, each
			// pass moves whichever is now first. Adding to the container first gives the child a
			// site in the designer before it is reparented.
			int count = originalControl.Controls.Count;
			for (int i = 0; i < count; ++i)
			{
				System.Windows.Forms.Control c = originalControl.Controls[0];
				dh.Container.Add(c);
				c.Parent = root;
			}

			(designSurface.GetService(typeof(System.ComponentModel.Design.IComponentChangeService)) as System.ComponentModel.Design.IComponentChangeService).OnComponentChanged(
				root, null, null, null);

			//	now we move the usercontrol into the actual view
			parentControl.SuspendLayout();
			// Layout is suspended while the original is removed and the docked surface view is
			// added, so the parent lays out once with the final contents.
			parentControl.Controls.Remove(originalControl);
			rootView.Dock = System.Windows.Forms.DockStyle.Fill;
			parentControl.Controls.Add(rootView);
			parentControl.ResumeLayout();

			menuHandlerControl.DesignerHost = dh;
			AddMenuCommands();
			System.ComponentModel.Design.IComponentChangeService cs =
					designSurface.GetService(typeof(System.ComponentModel.Design.IComponentChangeService)) as System.ComponentModel.Design.IComponentChangeService;
			// These handlers are attached only after the existing children were added to the
			// container, so those children are not passed to AddView a second time.
			cs.ComponentAdded += new System.ComponentModel.Design.ComponentEventHandler(OnComponentAdded);
			cs.ComponentRemoved += new System.ComponentModel.Design.ComponentEventHandler(OnComponentRemoved);

			designToolBar = new PlrDesignerToolbar(this);
			designToolBar.Show(toolbarParent);

			// The engine was created disabled in AddServices; it is enabled only now so that the
			// setup moves and changes are not recorded as undo steps.
			undoEngine.Enabled = true;

			System.Windows.Forms.Design.Behavior.BehaviorService behaviorService =
				(System.Windows.Forms.Design.Behavior.BehaviorService)
				dh.GetService(typeof(System.Windows.Forms.Design.Behavior.BehaviorService));
			if (behaviorService != null)	// Mono's design surface has none; properties stay on the menus
				behaviorService.PushBehavior(
					new ShowPropertiesBehavior(behaviorService, menuService));

			// Does nothing if the user hid the toolbox in an earlier session, since ShowToolbox
			// checks toolboxVisible.
			ShowToolbox();
		}

		public void StopDesign()
		{
			if (designSurface == null) return;

			// The undo engine is disabled first so that the teardown below is not recorded.
			undoEngine.Enabled = false;

			designToolBar.Hide();
			designToolBar = null;

			RemoveMenuCommands();
			System.ComponentModel.Design.IComponentChangeService cs =
					dh.GetService(typeof(System.ComponentModel.Design.IComponentChangeService)) as System.ComponentModel.Design.IComponentChangeService;
			// The handlers are detached before the children leave the container, so removing them
			// here does not hide them or call RemoveView.
			cs.ComponentAdded -= new System.ComponentModel.Design.ComponentEventHandler(OnComponentAdded);
			cs.ComponentRemoved -= new System.ComponentModel.Design.ComponentEventHandler(OnComponentRemoved);

			menuHandlerControl.DesignerHost = null;

			System.Windows.Forms.UserControl root = dh.RootComponent as System.Windows.Forms.UserControl;
			int count = root.Controls.Count;
			// Same index-0 pattern as in StartDesign: each pass takes the current first child of
			// the root, removes it from the container and returns it to the original control.
			for (int i = 0; i < count; ++i)
			{
				System.Windows.Forms.Control c = root.Controls[0];
				root.Controls.Remove(c);
				dh.Container.Remove(c);
				originalControl.Controls.Add(c);
			}
			originalControl.Size = root.Size;
			originalControl.BackColor = root.BackColor;
			originalControl.BackgroundImage = root.BackgroundImage;
			originalControl.BackgroundImageLayout = root.BackgroundImageLayout;

			parentControl.SuspendLayout();
			// The parent's first child is taken to be the surface view added in StartDesign; the
			// original is added before that view is removed.
			System.Windows.Forms.Control removeCtrl = parentControl.Controls[0];
			parentControl.Controls.Add(originalControl);
			parentControl.Controls.Remove(removeCtrl);
			parentControl.ResumeLayout();

			// Services are removed only after the controls are back in place, and HideToolbox runs
			// before disposal so the toolbox window state is saved.
			RemoveServices();

			HideToolbox();

			toolbox.ForceClose();
			toolbox.Dispose();
			toolbox = null;

			designSurface.Dispose();
			designSurface = null;
			dh = null;

			//	sort the viewobjects so they will stay in the same order
			//	we need this for example for background picture views
			plrView.ViewInstances.Sort(delegate(PlrView.ViewInstance v1, PlrView.ViewInstance v2)
			{
				// Orders views by ascending child index of their controls; with indexes 2 and 0
				// the result is 2, so the second view comes first. Pasted controls are given index
				// 0, so new views move to the front.
				return originalControl.Controls.GetChildIndex(v1.View.MainControl) - originalControl.Controls.GetChildIndex(v2.View.MainControl);
			});

			plrView.OnStopDesign();
		}

		private void AddServices()
		{
			// The service container is looked up by the concrete ServiceContainer type; the menu
			// command, serialization and undo services are all built on it.
			System.ComponentModel.Design.IServiceContainer sc = dh.GetService(typeof(System.ComponentModel.Design.ServiceContainer)) as System.ComponentModel.Design.IServiceContainer;
			menuService = new PlrMenuCommandService(sc);

			dh.AddService(typeof(System.ComponentModel.Design.IMenuCommandService), menuService);
			dh.AddService(typeof(PlrView), plrView);
			toolbox = new PlrToolbox(plrView);
			dh.AddService(typeof(System.Drawing.Design.IToolboxService), toolbox);
			dh.AddService(typeof(DesignerOptionService), new PlrDesignerOptionService());
			dh.AddService(typeof(System.ComponentModel.Design.Serialization.INameCreationService), new NameCreationService());
			dh.AddService(typeof(System.ComponentModel.Design.Serialization.ComponentSerializationService), new PlrSerializationService(sc));
			// The undo engine and toolbox are kept in fields because StartDesign, StopDesign and
			// the toolbox methods use them directly; the engine starts disabled.
			undoEngine = new PlrUndoEngine(sc);
			undoEngine.Enabled = false;
			dh.AddService(typeof(System.ComponentModel.Design.UndoEngine), undoEngine);
		}

		private void RemoveServices()
		{
			undoEngine.Enabled = false;
			dh.RemoveService(typeof(System.ComponentModel.Design.UndoEngine));
			dh.RemoveService(typeof(System.ComponentModel.Design.Serialization.ComponentSerializationService));
			dh.RemoveService(typeof(System.ComponentModel.Design.Serialization.INameCreationService));
			dh.RemoveService(typeof(DesignerOptionService));
			dh.RemoveService(typeof(PlrView));
			dh.RemoveService(typeof(System.Drawing.Design.IToolboxService));
			dh.RemoveService(typeof(System.ComponentModel.Design.IMenuCommandService));
			// Every service registered in AddServices is removed from the host before the undo
			// engine and menu service are disposed.
			undoEngine.Dispose();
			undoEngine = null;
			menuService.Dispose();
			menuService = null;
		}

		private void AddMenuCommands()
		{
			menuService.AddCommand(new System.ComponentModel.Design.MenuCommand(OnDelete, PlrMenuCommands.Delete));
			menuService.AddCommand(new System.ComponentModel.Design.MenuCommand(OnUndo, PlrMenuCommands.Undo));
			menuService.AddCommand(new System.ComponentModel.Design.MenuCommand(OnRedo, PlrMenuCommands.Redo));
			menuService.AddCommand(new System.ComponentModel.Design.MenuCommand(OnCopy, PlrMenuCommands.Copy));
			menuService.AddCommand(new System.ComponentModel.Design.MenuCommand(OnPaste, PlrMenuCommands.Paste));
			menuService.AddCommand(new System.ComponentModel.Design.MenuCommand(OnShowProperties, PlrMenuCommands.ShowProperties));
			System.ComponentModel.Design.MenuCommand mc = new System.ComponentModel.Design.MenuCommand(OnStopDesign, PlrMenuCommands.StopDesign);
			// The StopDesign command is shown checked while design mode is on, and the toggle
			// command mirrors toolboxVisible; OnToggleToolbox keeps its check mark current.
			mc.Checked = true;
			menuService.AddCommand(mc);
			mc = new System.ComponentModel.Design.MenuCommand(OnToggleToolbox, PlrMenuCommands.ToggleToolbox);
			mc.Checked = toolboxVisible;
			menuService.AddCommand(mc);
			// The returned object is kept so RemoveMenuCommands can take the same layout commands
			// off again.
			layoutCommands = PlrLayoutCommands.AddMissing(menuService, dh);
		}

		private void RemoveMenuCommands()
		{
			menuService.RemoveCommand(menuService.FindCommand(PlrMenuCommands.Delete));
			menuService.RemoveCommand(menuService.FindCommand(PlrMenuCommands.Undo));
			menuService.RemoveCommand(menuService.FindCommand(PlrMenuCommands.Redo));
			menuService.RemoveCommand(menuService.FindCommand(PlrMenuCommands.StopDesign));
			menuService.RemoveCommand(menuService.FindCommand(PlrMenuCommands.ToggleToolbox));
			menuService.RemoveCommand(menuService.FindCommand(PlrMenuCommands.Copy));
			menuService.RemoveCommand(menuService.FindCommand(PlrMenuCommands.Paste));
			menuService.RemoveCommand(menuService.FindCommand(PlrMenuCommands.ShowProperties));
			layoutCommands.Remove(menuService);
		}

		/// <summary>
		/// Forwards a toolbox pick to the root component's designer when it implements
		/// IToolboxUser; outside design mode the pick is ignored.
		/// </summary>
		public void ToolPicked(System.Drawing.Design.ToolboxItem item)
		{
			if (dh == null) return;

			System.Drawing.Design.IToolboxUser toolboxUser =
					dh.GetDesigner(dh.RootComponent) as System.Drawing.Design.IToolboxUser;

			if (toolboxUser != null)
			{
				toolboxUser.ToolPicked(item);
			}
		}

		/// <summary>
		/// Fires when a control leaves the container, through delete or undo; the matching view is
		/// hidden and removed from the PlrView.
		/// </summary>
		private void OnComponentRemoved(object sender, System.ComponentModel.Design.ComponentEventArgs e)
		{
			System.Windows.Forms.Control ctrl = e.Component as System.Windows.Forms.Control;
			if (ctrl == null) return;
			IView view = PlrSurface.GetViewFromControl(ctrl);
			view.Hidden = true;
			plrView.RemoveView(view);
		}

		/// <summary>
		/// Fires when a control enters the container, through paste, undo or redo; the matching
		/// view is shown and added back to the PlrView.
		/// </summary>
		private void OnComponentAdded(object sender, System.ComponentModel.Design.ComponentEventArgs e)
		{
			System.Windows.Forms.Control ctrl = e.Component as System.Windows.Forms.Control;
			if (ctrl == null) return;
			IView view = PlrSurface.GetViewFromControl(ctrl);
			view.Hidden = false;
			plrView.AddView(view);
		}

		private void OnDelete(object sender, EventArgs e)
		{
			System.ComponentModel.Design.ISelectionService ss =
				dh.GetService(typeof(System.ComponentModel.Design.ISelectionService)) as System.ComponentModel.Design.ISelectionService;

			System.Collections.ICollection selectedComponents = ss.GetSelectedComponents();
			if (selectedComponents.Count == 0) return;

			bool hasDeleted = false;
			// All removals share one transaction so a single undo restores the whole deletion; the
			// transaction is cancelled when no selected control had a view, so no empty undo step
			// is left.
			System.ComponentModel.Design.DesignerTransaction trans = dh.CreateTransaction(
				string.Format("Deleting {0} components", selectedComponents.Count));

			foreach (System.Windows.Forms.Control c in selectedComponents)
			{
				if (PlrSurface.GetViewFromControl(c) != null)
				{
					dh.Container.Remove(c);
					// Clearing Parent detaches the control from the root once the container has
					// released it.
					c.Parent = null;
					hasDeleted = true;
				}
			}

			if (hasDeleted)
				trans.Commit();
			else
				trans.Cancel();
		}

		private void OnUndo(object sender, EventArgs e)
		{
			// The engine is looked up as a service, and undo does nothing if the registered engine
			// is not a PlrUndoEngine.
			PlrUndoEngine ue = dh.GetService(typeof(System.ComponentModel.Design.UndoEngine))
					as PlrUndoEngine;
			if (ue != null)
				ue.DoUndo();
		}

		private void OnRedo(object sender, EventArgs e)
		{
			PlrUndoEngine ue = dh.GetService(typeof(System.ComponentModel.Design.UndoEngine))
					as PlrUndoEngine;
			if (ue != null)
				ue.DoRedo();
		}

		private void OnStopDesign(object sender, EventArgs e)
		{
			StopDesign();
		}

		private void OnToggleToolbox(object sender, EventArgs e)
		{
			toolboxVisible = !toolboxVisible;

			if (toolboxVisible)
				ShowToolbox();
			else
				HideToolbox();

			System.ComponentModel.Design.MenuCommand mc = sender as System.ComponentModel.Design.MenuCommand;
			// The sender is the toggle command itself, so its check mark follows the new state.
			mc.Checked = toolboxVisible;
		}

		private void ShowToolbox()
		{
			if (!toolboxVisible) return;

			// The toolbox is shown owned by the parent's form and then placed from the saved state
			// if there is one.
			toolbox.Show(parentControl.FindForm());
			if (!string.IsNullOrEmpty(toolboxFormState))
				qualelia.Client.View.Plr.Utility.FormStateSerializer.LoadSettingsFromString(toolbox, toolboxFormState);
			else
			{
				// The default position is inset 10 pixels from the parent's top-right corner in
				// screen coordinates; a corner at (1200, 100) with a 200-pixel-wide toolbox gives
				// (990, 110).
				System.Drawing.Point toolboxLoc = parentControl.PointToScreen(new System.Drawing.Point(parentControl.Right, parentControl.Top));
				toolboxLoc.Offset(-toolbox.Width - 10, 10);
				toolbox.Location = toolboxLoc;
			}
			// Focus returns to the parent after the toolbox is shown.
			parentControl.Focus();
		}

		private void HideToolbox()
		{
			// State is saved only while the toolbox is visible, so hiding an already hidden
			// toolbox keeps the last saved state.
			if (toolbox.Visible)
			{
				toolboxFormState = FormStateSerializer.SaveSettingsToString(toolbox);
				toolbox.Opacity = 1.0;
				toolbox.Hide();
			}
		}

		private void OnCopy(object sender, EventArgs e)
		{
			ISelectionService ss =
				designSurface.GetService(typeof(ISelectionService)) as ISelectionService;

			System.Collections.ICollection selectedComponents = ss.GetSelectedComponents();
			if (selectedComponents.Count == 0) return;

			// Each selected control that has a view is captured as a PlrViewCopy; other controls
			// are skipped, and Paste is enabled only when at least one view was copied.
			List<PlrViewCopy> list = new List<PlrViewCopy>(selectedComponents.Count);
			foreach (System.Windows.Forms.Control c in selectedComponents)
			{
				IView view = PlrSurface.GetViewFromControl(c);
				if (view == null) continue;
				list.Add(new PlrViewCopy(view));
			}

			if (list.Count > 0)
			{
				System.Windows.Forms.Clipboard.SetData("Plr.Copy", list);
				menuService.FindCommand(PlrMenuCommands.Paste).Enabled = true;
			}
		}

		private void OnPaste(object sender, EventArgs e)
		{
			// If the clipboard no longer holds copied views, Paste is disabled and nothing
			// happens.
			if (!System.Windows.Forms.Clipboard.ContainsData("Plr.Copy"))
			{
				menuService.FindCommand(PlrMenuCommands.Paste).Enabled = false;
				return;
			}
			List<PlrViewCopy> list = System.Windows.Forms.Clipboard.GetData("Plr.Copy") as List<PlrViewCopy>;
			if (list == null || list.Count == 0) return;

			DesignerTransaction trans = dh.CreateTransaction(
				string.Format("Pasting {0} components ({1})", list.Count, DateTime.Now.ToString("HH:mm:ss.fff")));

			List<System.Windows.Forms.Control> pastedCtrls = new List<System.Windows.Forms.Control>();

			System.Windows.Forms.UserControl root = dh.RootComponent as System.Windows.Forms.UserControl;
			System.Drawing.Point firstLocation = list[0].Location;
			System.Drawing.Point cursorLocation = root.PointToClient(System.Windows.Forms.Cursor.Position);

			foreach (PlrViewCopy v in list)
			{
				try
				{
					IView view = ViewObjectManager.CreateViewObject(v.ViewType, plrView.Host);
					// Each copy keeps its offset from the first copied view, anchored at the
					// cursor in root coordinates; copies at (100, 50) and (130, 80) with the
					// cursor at (300, 200) land at (300, 200) and (330, 230).
					System.Drawing.Point loc = new System.Drawing.Point(v.Location.X - firstLocation.X + cursorLocation.X, v.Location.Y - firstLocation.Y + cursorLocation.Y);
					// Positions are clamped so at least 20 pixels stay inside the right and bottom
					// edges and at least 5 inside the left and top; in a 400-wide root, X 390
					// becomes 380 and X 2 becomes 5.
					if (loc.X + 20 > root.Width) loc.X = root.Width - 20;
					else if (loc.X - 5 < 0) loc.X = 5;
					if (loc.Y + 20 > root.Height) loc.Y = root.Height - 20;
					else if (loc.Y - 5 < 0) loc.Y = 5;
					view.MainControl.Location = loc;
					view.MainControl.Size = v.Size;

					System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
					doc.LoadXml(v.Configuration);

					view.LoadFromXml(doc);
					view.MainControl.Tag = view;
					// Adding to the container raises ComponentAdded, so OnComponentAdded shows the
					// view and adds it to the PlrView.
					dh.Container.Add(view.MainControl);

					root.Controls.Add(view.MainControl);
					//	to assure that it's the first control
					root.Controls.SetChildIndex(view.MainControl, 0);
					pastedCtrls.Add(view.MainControl);
				}
				catch (Exception)
				{
				}
			}
			trans.Commit();

			ISelectionService ss =
				designSurface.GetService(typeof(ISelectionService)) as ISelectionService;
			// The pasted controls replace the current selection, so they can be moved or deleted
			// as a group right away.
			ss.SetSelectedComponents(pastedCtrls, SelectionTypes.Replace);

			System.Windows.Forms.Clipboard.SetData("Plr.Copy", list);
		}

		/// <summary>
		/// Clipboard access can throw, for example when another process holds the clipboard, so any
		/// failure is reported as nothing to paste.
		/// </summary>
		public static bool CanPaste()
		{
			try
			{
				return System.Windows.Forms.Clipboard.ContainsData("Plr.Copy");
			}
			catch (Exception)
			{
				return false;
			}
		}

		private void OnShowProperties(object sender, EventArgs e)
		{
			ISelectionService ss =
				dh.GetService(typeof(ISelectionService)) as ISelectionService;
			// Only the primary selection is used; a control with a view opens that view's own
			// properties if it supports them.
			System.Windows.Forms.Control control = ss.PrimarySelection as System.Windows.Forms.Control;
			if (control == null) return;
			IView view = PlrSurface.GetViewFromControl(control);
			if (view != null)
			{	//	show the properties window for the view
				IViewWithProperties vp = view as IViewWithProperties;
				if (vp != null)
					vp.ShowProperties(plrView.MainControl);
				return;
			}
			else
			{
				// Any selected control without a view, such as the root, opens the surface
				// settings sized to that control, with ApplySettingsToSurface called to apply the
				// changes.
				plrView.Surface.UpdateSize(control.Size);
				plrView.Surface.ShowProperties(ApplySettingsToSurface);
			}
		}

		private void ApplySettingsToSurface(object sender, EventArgs e)
		{
			// The callback may run after design mode has ended, in which case it does nothing;
			// otherwise the change notification lets the designer and undo engine see the root's
			// new settings.
			if (dh == null) return;
			System.Windows.Forms.UserControl root = dh.RootComponent as System.Windows.Forms.UserControl;
			plrView.Surface.ApplySettings(root);
			System.ComponentModel.Design.IComponentChangeService cs =
					designSurface.GetService(typeof(System.ComponentModel.Design.IComponentChangeService)) as System.ComponentModel.Design.IComponentChangeService;
			cs.OnComponentChanged(root, null, null, null);
		}

		public void SaveToXml(System.Xml.XmlTextWriter xmlOut)
		{
			xmlOut.WriteStartElement("Designer");

			qualelia.View.Utility.XmlHelper.AddElement(xmlOut, "ToolboxFormState", toolboxFormState);
			qualelia.View.Utility.XmlHelper.AddElement(xmlOut, "ToolboxVisible", toolboxVisible);

			xmlOut.WriteEndElement();
		}

		/// <summary>
		/// The current field values are passed as defaults, so an element missing from the XML
		/// leaves the setting unchanged.
		/// </summary>
		public void LoadFromXml(System.Xml.XmlElement parentNode)
		{
			System.Xml.XmlElement node = parentNode["Designer"];

			toolboxFormState = qualelia.View.Utility.XmlHelper.LoadElementString(node, "ToolboxFormState", toolboxFormState);
			toolboxVisible = qualelia.View.Utility.XmlHelper.LoadElementBool(node, "ToolboxVisible", toolboxVisible);
		}
	}

	/// <summary>
	/// Marked serializable so a list of copies can be placed on the clipboard; it holds the view
	/// type, bounds and XML configuration that OnPaste uses to rebuild the view.
	/// </summary>
	[Serializable()]
	internal class PlrViewCopy
	{
		public PlrViewCopy(IView view)
		{
			ViewType = view.ViewType;
			Location = view.MainControl.Location;
			Size = view.MainControl.Size;
			StringBuilder sb = new StringBuilder();
			System.IO.StringWriter sw = new System.IO.StringWriter(sb);
			System.Xml.XmlTextWriter writer = new System.Xml.XmlTextWriter(sw);
			view.SaveToXml(writer);

			// Flushing pushes any buffered XML into the StringBuilder before it is read.
			writer.Flush();
			Configuration = sb.ToString();
		}

		public string ViewType;
		public System.Drawing.Point Location;
		public System.Drawing.Size Size;
		public string Configuration;
	}

	internal class PlrDesignerOptionService : System.ComponentModel.Design.DesignerOptionService
	{
		public PlrDesignerOptionService()
			: base()
		{
		}

		protected override void PopulateOptionCollection(DesignerOptionCollection options)
		{
			// Options are added only for the top-level collection: a WindowsFormsDesigner
			// collection with a General entry that turns on the grid, snapping and smart tags.
			if (options.Parent == null)
			{
				System.Windows.Forms.Design.DesignerOptions o = new System.Windows.Forms.Design.DesignerOptions();
				o.UseSmartTags = true;
				o.UseSnapLines = true;
				o.SnapToGrid = true;
				o.ShowGrid = true;
				o.ObjectBoundSmartTagAutoShow = true;

				DesignerOptionService.DesignerOptionCollection c = CreateOptionCollection(options, "WindowsFormsDesigner", null);
				CreateOptionCollection(c, "General", o);
			}
		}
	}
}
