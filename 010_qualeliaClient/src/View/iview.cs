using System;
using System.Xml;
using System.Collections.Generic;
using System.Windows.Forms;
using qualelia.Client.Data;

namespace qualelia.Client.View
{
    /// <summary>
    /// Interface implementation for a view. This is used in the ClientForm to show the view.
    /// </summary>
    public interface IView : IDisposable
    {
        /// <summary>
        /// This is the Control of the view. This gets added to the ClientForm
        /// </summary>
        Control MainControl { get; }

        /// <summary>
        /// The unique view type identifier.
        /// This is the Type specified in the ViewInfo in IViewPlugin.GetViews.
        /// </summary>
        string ViewType { get; }

        /// <summary>
        /// The name of the View.
        /// </summary>
        string ViewName { get; set; }

        /// <summary>
        /// Views can be locked. But are you sure you'll ever need this.
        /// </summary>
        bool Locked { get; set; }

        /// <summary>
        /// Views can be hidden. But are you sure you'll ever need this.
        /// </summary>
        bool Hidden { get; set; }

        /// <summary>
        /// Should the View update the view frequently? This can have an influence on the performance.
        /// </summary>
        bool Realtime { get; set; }

        /// <summary>
        /// How long is the view in delay for the last AdvanceTime call.
        /// This can be used so the view can encrease the update rate.
        /// </summary>
        TimeSpan UpdateTime{ get; }

        /// <summary>
        /// Called frequently (when realtime is on)
        /// </summary>
        /// <param name="timeRef"></param>
        /// <param name="bTimeResync"></param>
        void AdvanceTime(Int64 timeRef, bool bTimeResync);

        //drag&drop events
        /// <summary>
        /// Handle the Drag Begin when your view is the source view.
        /// </summary>
        void HandleBeginDrag();
        /// <summary>
        /// Handle the Drag End when your view is the source view.
        /// </summary>
        void HandleEndDrag();
        /// <summary>
        /// Raise this event to start handling Drag and Drop in the shell. 
        /// The shell will call then OnEndDrag on all
        /// views in the same layout.
        /// </summary>
        event EventHandler BeginDrag;
        /// <summary>
        /// Raise this event to start handling Drag and Drop in the shell. 
        /// The shell will call then OnEndDrag on all
        /// views in the same layout.
        /// </summary>
        event EventHandler EndDrag;

        /// <summary>
        /// Refresh and update your control. Is called often (<seealso cref="AdvanceTime(long, bool)"/> ) when realtime is true.
        /// </summary>
        void OnChannelsUpdated();

        /// <summary>
        /// Called in the shell to save the View to a file. Use the xmlOut.
        /// </summary>
        void SaveToXml(XmlTextWriter xmlOut);
        
        /// <summary>
        /// Called when the shell loads the View from file. Use the xmlIn.
        /// </summary>
        void LoadFromXml(XmlNode xmlIn);

        /// <summary>
        /// Adds the channel with this id to the view.
        /// </summary>
        void AddChannel(string id);
        /// <summary>
        /// Appends the ids of the view's channels to the list passed in instead of returning a new
        /// list.
        /// </summary>
        void GetChannels(List<string> channels);
    }

    /// <summary>
    /// IView2 is the view with full access
    /// To Host (the shell)
    /// </summary>
    public interface IView2 : IView, IDisposable
    {
        /// <summary>
        /// Called if the user or the shell whats to close the view. Instead of 
        /// implementing IDisposable. If false is returned the shell does not close the view / Control.
        /// </summary>
        bool CanClose { get;}

        /// <summary>
        /// A Dictionairy of context menu entries for the DisplayControl.
        /// When using this, the shell does not show default context menu of a view
        /// for the user since you can already handle this entries better (and more specific).
        /// </summary>
        SortedDictionary<string, EventHandler> ContextMenuEntries { get; }
    }

    /// <summary>
    /// A container to access its contained views
    /// </summary>
    public interface IViewContainer
    {
        /// <summary>
        /// Returns all views of the given <paramref name="viewType"/> type.
        /// </summary>
        List<ContainedView> GetContainedViews(string viewType);

        /// <summary>
        /// Returns the <seealso cref="ContainedView"/> with the given unique <paramref name="guid"/>.
        /// <remarks>Don't store the <paramref name="guid"/> in the shell.</remarks>
        /// </summary>
        ContainedView GetContainedView(Guid guid);
    }
}
