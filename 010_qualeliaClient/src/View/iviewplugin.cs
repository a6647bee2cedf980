using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace qualelia.Client.View
{
    /// <summary>
    /// This needs to be implemented by the plugin. It is the main interface between the your plugin and the shell.
    /// For each assembly this class needs to be instantiated in the assembly and specified with the ViewPluginClass Attribute in AssemblyInfo.cs
    /// This will look like this e.g.:
    /// <code>
    ///   [assembly: qualelia.Client.View.ViewPluginClass(typeof(PresenterViewPluginNamespace.PresenterViewPluginClass)) ]
    /// </code>
    /// </summary>
    public interface IViewPlugin
    {
        /// <summary>
        /// Is called by the shell to provide the view access to the IViewHost.
        /// </summary>
        void SetHost(IViewHost host);
       /// <summary>
       /// Returns a array of ViewInfo Objects.
       /// The shell looks out for the Name, Image(s) and the Type. These informations are used to show
       /// the apropriate the in the shell (Add View and Tab Header).
       /// </summary>
        ViewInfo[] GetViews();
        /// <summary>
        /// This creates the view of the given viewType (on of the ViewInfo Objects of GetViews).
        /// This view will then be added to one of the tabs in the shell.
        /// </summary>
        IView CreateView(string viewType);
        /// <summary>
        /// When a user whats to save a layout (in Layout Menu) the shell needs to know which channels the views contained.
        /// This is implemented by this function. The next function is different but should have the same behavior. CreateView needs
        /// to be handled in order to enable this (when GetChannels is conform with the view).
        /// <remarks>
        /// E.g. in the surrounding where this is called the parentNode is never null so no external handling is needed.
        ///  <code>
        /// <![CDATA[
        ///public void GetChannels(XmlNode parentNode, List<string> channels)
        ///{
        ///    foreach (Form f in MdiChildren)
        ///        if (!f.IsDisposed)
        ///            ((View)f).GetChannels(channels);
        ///}
        /// ]]>
        ///</code>
        /// </remarks>
        /// </summary>
        void GetChannels(XmlNode parentNode, List<string> channels);

        /// <summary>
        /// Returns the IViewPreferences of this Plugin. This is used to populate the Preferences Dialog (Client form / Program Menu / Plugin). When GetPreferences returns
        /// null no preferences where show.
        /// <remarks>
        /// E.g. in the surrounding where this is called this will do when the following is implemented and the class name is ClassPluginClass.
        /// <code>
        /// <![CDATA[
        ///public IViewPreferences GetPreferences()
        ///{
        ///    return new ViewPreferences(_viewHost);
        ///}
        /// ]]>
        ///</code>
        /// </remarks>
        /// </summary>
        IViewPreferences GetPreferences();


    }

    /// <summary>
    /// This is the newer implementation of the IViewPlugin. The Host is given to GetPreferences and CreateView 
    /// instead of the SetHost Function.
    /// </summary>
    public interface IViewPlugin2 : IViewPlugin
    {
        /// <summary>
        /// Used in place of CreateView(string); the host is passed in here because SetHost is not
        /// used.
        /// </summary>
        IView CreateView(string viewType, IViewHost host);

        /// <summary>
        /// Host-aware form of GetPreferences; null means the plug-in has no preferences page.
        /// </summary>
        IViewPreferences GetPreferences(IViewHost host);
    }
}
