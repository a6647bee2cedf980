/*
 * Holds a set of child views, each wrapped in a ViewInstance that pairs it with a Guid and a tick
 * countdown, and keeps that list, the children's drag events and the surface in step as children
 * are added or removed. Container settings such as Locked, Hidden and Realtime are pushed down to
 * every child. AdvanceTime passes the host's clock on to each child at that child's own slower
 * rate. SaveToXml and LoadFromXml round-trip the container, its surface, its designer and every
 * child's type, name, guid, location, size and settings; a child that cannot be created or loaded
 * is replaced by an ErrorView.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.Collections.Generic;
using qualelia.View.Utility;

namespace qualelia.Client.View.Plr
{
	internal class PlrView : IView, IDisposable, ILicensedView, IViewContainer
	{
		internal class ViewInstance : ContainedView
		{
			/// <summary>
			/// Number of container ticks left before this child is advanced again; AdvanceTime
			/// counts it down and then resets it.
			/// </summary>
			public int SubTakt;
			
			public ViewInstance(IView view) : this(view, Guid.NewGuid())
			{}

			public ViewInstance(IView view, Guid guid)
				: base(view, guid)
			{
				// Starting at zero means the first AdvanceTime call takes it to -1, so a new child
				// is advanced on the very first tick.
				SubTakt = 0;
			}
		}

        // view data
      
		private PlrSurface surface;
        private Designer.PlrDesigner designer;
        private IViewHost host;

        private string viewName = "Untitled";
        private bool bLocked = false;
        private bool bHidden = false;
        private bool bRealtime = true;
        /// <summary>
        /// Container tick period, used in AdvanceTime as the divisor for each child's update rate.
        /// </summary>
        private TimeSpan updateTime = TimeSpan.FromMilliseconds( 50 );
        /// <summary>
        /// List order is the order in which children are saved, searched and sent every fanned-out
        /// call.
        /// </summary>
        internal List<ViewInstance> ViewInstances = new List<ViewInstance>();

        internal static String PluginViewType = "PLR view";

		public PlrView(IViewHost host)
		{
            // A host that supports IViewHost3 is wrapped in a PlrViewHost3 tied to this container;
            // any other host is stored as given. Children created during LoadFromXml receive this
            // stored host.
            this.host = host as IViewHost3 != null ? new PlrViewHost3(host as IViewHost3, this) : host;
			designer = new Designer.PlrDesigner(this);
			surface = new PlrSurface(this);
		}

        public Designer.PlrDesigner Designer
        {
            get { return designer; }
        }

        public PlrSurface Surface
        {
            get { return surface; }
        }

        public IViewHost Host
        {
            get { return host; }
        }

        /// <summary>
        /// A null or empty type returns every child; otherwise ViewType must match exactly. The
        /// result is a new list, so changing it leaves ViewInstances untouched, although the
        /// instances themselves are shared.
        /// </summary>
        public List<ContainedView> GetContainedViews(String viewType)
        {
            List<ViewInstance> instances;
            if (String.IsNullOrEmpty(viewType))
            {
                instances = ViewInstances;
            }
            else
            {
                instances =  ViewInstances.FindAll (v => v.View.ViewType == viewType );
            }

            List<ContainedView> result = new List<ContainedView>();
            foreach (ViewInstance instance in instances)
            {
                result.Add(instance);
            }
            return result;
        }

        public ContainedView GetContainedView(Guid guid)
        {
            // Returns null when no child carries the given guid.
            return ViewInstances.Find(vi => vi.Guid.Equals(guid));
        }

        /// <summary>
        /// Called at the end of LoadFromXml, after every child has been added, so each observer
        /// refreshes against the complete list.
        /// </summary>
        private void InitObservers()
        {
            IViewObserver observer;
            foreach (ViewInstance instance in ViewInstances)
            {
                observer = instance.View as IViewObserver;
                if (observer != null)
                {
                    observer.UpdateObservedViews ();
                }
            }
        }

        /// <summary>
        /// Detaches the given instance from every observer that lists it, so no observer is left
        /// holding a child that is being removed.
        /// </summary>
        private void StopObserving(ViewInstance stopInstance)
        {
            IViewObserver observer;
            foreach (ViewInstance instance in ViewInstances)
            {
                observer = instance.View as IViewObserver;
                if (observer != null && observer.ObservedViews.Contains(stopInstance))
                {
                    observer.RemoveObservedView(stopInstance);
                }
            }
        }
		
        private void AddView(IView view, Guid guid)
        {
            ViewInstances.Add(new ViewInstance(view, guid));

            view.BeginDrag += new EventHandler(OnViewBeginDrag);
            view.EndDrag += new EventHandler(OnViewEndDrag);

            // In design mode the child joins the list but its control is not placed on the
            // surface.
            if (!designer.IsInDesignMode)
            {
                surface.AddView(view);
            }
        }
		
        public void AddView(IView view)
        {
            AddView(view, Guid.NewGuid());
        }

        /// <summary>
        /// Removes the provided view from the list of views. 
        /// </summary>
        /// <remarks> The IView.Dispose() member of removed view is NOT called. </remarks>
        /// <param name="view"> the view to be removed </param>
        public void RemoveView(IView view)
        {
            // Removing with a new delegate still works because delegate equality compares the
            // target object and the method.
            view.BeginDrag -= new EventHandler(OnViewBeginDrag);
            view.EndDrag -= new EventHandler(OnViewEndDrag);

            // The view must be a child: if it is not found, FindIndex returns -1 and the indexer
            // below throws.
            int index = ViewInstances.FindIndex(v => v.View == view);
            // Observers are detached while the instance is still in the list, before it is
            // removed.
            StopObserving(ViewInstances[index]);
            ViewInstances.RemoveAt(index);

            if (!designer.IsInDesignMode)
            {
                surface.RemoveView(view);
            }
        }
		private event EventHandler BeginDrag_Event;
		private event EventHandler EndDrag_Event;
        /// <summary>
        /// When a child starts dragging, every other child is told, with the sender skipped by
        /// reference. The event is then raised to this container's own subscribers, with the
        /// container as sender.
        /// </summary>
        private void OnViewBeginDrag(object sender, EventArgs e)
        {
            IView childView = sender as IView;
            foreach (ViewInstance instance in ViewInstances)
            {
                if (instance.View != childView)
                {
                    instance.View.HandleBeginDrag();
                }
            }
            // propagate event upwards
            if (this.BeginDrag_Event != null)
                this.BeginDrag_Event(this, e);
        }
        /// <summary>
        /// Handles the end drag event.
        /// </summary>
        /// <param name="sender"> object sending the event </param>
        /// <param name="e"> event parameters </param>
        private void OnViewEndDrag(object sender, EventArgs e)
        {
            IView childView = sender as IView;
            foreach (ViewInstance instance in ViewInstances)
            {
                if (instance.View != childView)
                {
                    instance.View.HandleEndDrag();
                }
            }
            // propagate event upwards
            if (this.EndDrag_Event != null)
                this.EndDrag_Event(this, e);
        }

        public void OnStopDesign()
        {
            surface.OnStopDesign();
        }

		#region IView Members

		public Control MainControl
		{
            get { return surface; }
		}

        public String ViewType
        {
            get { return PluginViewType; }
        }

        public String ViewName
        {
            get { return viewName; }
            set { viewName = value; }
        }

        public bool Locked
        {
            get { return bLocked; }
            // Locking ends design mode first, then sets the flag on the surface and all children;
            // unlocking does not restart design mode.
            set
            {
                bLocked = value;
                if (bLocked)
                {
                    designer.StopDesign();
                }
                surface.Locked = bLocked;
                foreach (ViewInstance instance in ViewInstances)
                {
                    instance.View.Locked = bLocked;
                }
            }
        }

        public bool Hidden
        {
            get { return bHidden; }
            set
            {
                bHidden = value;
                foreach (ViewInstance instance in ViewInstances)
                {
                    instance.View.Hidden = bHidden;
                }
            }
        }

        public bool Realtime
        {
            get { return bRealtime; }
            set
            {
                bRealtime = value;
                foreach (ViewInstance instance in ViewInstances)
                {
                    instance.View.Realtime = bRealtime;
                }
            }
        }

        public TimeSpan UpdateTime
        {
            get { return updateTime; }
        }

		/// <summary>
		/// Does nothing unless realtime is on, the view is licensed and design mode is off. For
		/// example, with a 50 ms container and a 200 ms child, SubTakt is reset to 4, so the child
		/// advances on ticks 1, 5, 9 and so on. A child faster than 50 ms gets 0 after integer
		/// division, which makes it advance on every tick.
		/// </summary>
		public void AdvanceTime(long timeRef, bool bTimeResync)
		{
            if (!bRealtime || !bLicensed || Designer.IsInDesignMode)
            {
                return;
            }
            foreach (ViewInstance instance in ViewInstances)
            {
                instance.SubTakt -= 1;
                if (instance.SubTakt <= 0)
                {
                    instance.View.AdvanceTime(timeRef,bTimeResync);
                    instance.SubTakt = (int) (instance.View.UpdateTime.Ticks / UpdateTime.Ticks);
                }
            }
		}

        /// <summary>
        /// A drag started outside the container reaches every child, with none excluded.
        /// </summary>
        public void HandleBeginDrag()
        {
           foreach (ViewInstance instance in ViewInstances)
           {
              instance.View.HandleBeginDrag();
           }
        }
        public void HandleEndDrag()
        {
           foreach (ViewInstance instance in ViewInstances)
           {
              instance.View.HandleEndDrag();
           }
        }

		/// <summary>
		/// The public event is backed by a private field, which OnViewBeginDrag raises.
		/// </summary>
		public event EventHandler BeginDrag
		{
			add { BeginDrag_Event += value; }
			remove { BeginDrag_Event -= value; }
		}

		public event EventHandler EndDrag
		{
			add { EndDrag_Event += value; }
			remove { EndDrag_Event -= value; }
		}
       
		public void OnChannelsUpdated()
		{
            foreach (ViewInstance instance in ViewInstances)
            {
                instance.View.OnChannelsUpdated();
            }
		}

		#endregion

		#region XML Serializer

		/// <summary>
		/// Design mode is ended before anything is written. The output is a PlrView element with
		/// Name and Version, then the surface and designer data, then a ViewObjects element holding
		/// one ViewObject per child in list order. Each child writes its own settings inside a
		/// ViewObjectSettings wrapper.
		/// </summary>
		public void SaveToXml(XmlTextWriter xmlOut)
		{
            Designer.StopDesign();
			xmlOut.WriteStartElement("PlrView");
			xmlOut.WriteAttributeString("Name", ViewName);
			xmlOut.WriteAttributeString("Version", "1");
			
			surface.SaveToXml(xmlOut);
			designer.SaveToXml(xmlOut);
			
			xmlOut.WriteStartElement ("ViewObjects");
            foreach (ViewInstance instance in ViewInstances)
            {
                xmlOut.WriteStartElement("ViewObject");
                xmlOut.WriteAttributeString("Type", instance.View.ViewType);
                XmlHelper.AddElement(xmlOut, "Name", instance.View.ViewName);
                XmlHelper.AddElement(xmlOut, "Guid", instance.Guid.ToString());
                XmlHelper.AddElement(xmlOut, "Location", instance.View.MainControl.Location);
                XmlHelper.AddElement(xmlOut, "Size", instance.View.MainControl.Size);

                xmlOut.WriteStartElement("ViewObjectSettings");
                instance.View.SaveToXml(xmlOut);
                xmlOut.WriteEndElement();

                xmlOut.WriteEndElement();
            }
            xmlOut.WriteEndElement ();

			xmlOut.WriteEndElement();
		}

		/// <summary>
		/// Expects xmlIn to contain a PlrView element with Name and Version attributes; if either
		/// is missing, the attribute access throws. Loaded children are appended to ViewInstances,
		/// which is not cleared first.
		/// </summary>
		public void LoadFromXml(XmlNode xmlIn)
		{
			surface.InitialDesignMode = false;
            Designer.StopDesign ();
			
			XmlElement xmlRoot = xmlIn["PlrView"];

			ViewName = xmlRoot.Attributes["Name"].Value;
			Int32.Parse(xmlRoot.Attributes["Version"].Value);

			surface.LoadFromXml(xmlRoot);
            designer.LoadFromXml(xmlRoot);

			XmlNodeList viewNodes = xmlRoot["ViewObjects"].GetElementsByTagName("ViewObject");
            String guidText;
            String viewType;
            IView view;
			foreach (XmlNode viewNode in viewNodes)
			{
                guidText = null;
                viewType = viewNode.Attributes["Type"].Value;
                // figure out the type & create the view object
                view = qualelia.Client.View.Plr.ViewObjectManager.CreateViewObject(viewType, host);
                // An unknown type becomes an ErrorView that keeps the message, the type and the
                // raw settings XML.
                if (view == null)
                {
                    view = new ErrorView(String.Format(Properties.Resources.UnknownViewObjectType, viewType), "", viewType, viewNode["ViewObjectSettings"].InnerXml);
                }
                else
                {
                    String name = XmlHelper.LoadElementString(viewNode, "Name", null);
                    view.ViewName = name == null ? view.ViewName : name;
                    // The saved guid is read only for views that were created successfully; an
                    // ErrorView keeps a null guidText.
                    guidText = XmlHelper.LoadElementString(viewNode, "Guid", null);
                }
                // Missing Location or Size elements leave the control's current values in place.
                view.MainControl.Location = XmlHelper.LoadElementPoint(viewNode, "Location", view.MainControl.Location);
                view.MainControl.Size = XmlHelper.LoadElementSize(viewNode, "Size", view.MainControl.Size);
                if (!(view is ErrorView))
                {
                    try
                    {
                        view.LoadFromXml(viewNode["ViewObjectSettings"]);
                    }
                    catch (Exception e)
                    {
                        // If the child's own load throws, an ErrorView takes its place at the same
                        // location and size. The guid is dropped, and the failed view is disposed
                        // with any exception ignored.
                        ErrorView errorView = new ErrorView(e.Message, e.ToString(), viewType, viewNode["ViewObjectSettings"].InnerXml);
                        errorView.MainControl.Location = view.MainControl.Location;
                        errorView.MainControl.Size = view.MainControl.Size;
                        guidText = null;
                        try
                        {
                            view.Dispose();
                        }
                        catch { }
                        view = errorView;
                    }
                }

                // A null guidText makes the Guid constructor throw, and so does malformed text;
                // either way the child is added under a fresh random guid.
                try
                {
                    AddView(view, new Guid(guidText));
                }
                catch
                {
                    AddView(view);
                }
			}
            InitObservers();
		}
#endregion
		/// <summary>
		/// Ignored in design mode. Otherwise only the view owning the surface's active control
		/// receives the channel, and nothing happens if there is no active control or it maps to no
		/// view.
		/// </summary>
		public void AddChannel(String id)
		{
			if (Designer.IsInDesignMode)
				return;

			// forward only to active control
			Control active = surface.ActiveControl;
			if (active != null)
			{
				IView targetView = PlrSurface.GetViewFromControl(active);
				if (targetView != null)
				{
					targetView.AddChannel(id);
				}
			}
		}

		/// <summary>
		/// The caller's list is handed to each child in turn, so every child appends to the same
		/// collection.
		/// </summary>
		public void GetChannels(List<String> channels)
		{
            foreach (ViewInstance instance in ViewInstances)
            {
                instance.View.GetChannels(channels);
            }
		}

		#region IDisposable Members

		/// <summary>
		/// Only the surface is disposed directly here.
		/// </summary>
		public void Dispose()
		{
			surface.Dispose();
		}

		#endregion
		#region ILicensedView Members

		public int RequiredLicense
		{
			get { return 40; }
		}

		/// <summary>
		/// Defaults to false, so AdvanceTime does nothing until Licensed is set to true.
		/// </summary>
		bool bLicensed = false;
        public bool Licensed
		{
			get { return bLicensed; }
			set { bLicensed = value; }
		}

		#endregion
	}
}
