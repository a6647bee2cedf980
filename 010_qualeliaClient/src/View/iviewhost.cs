using System;
using System.Windows.Forms;
using qualelia.Client.Data;

namespace qualelia.Client.View
{
    /// <summary>
    /// This allows to access standard functions of the shell. All this functions are available
    /// to all view plugins.
    /// </summary>
    public interface IViewHost
    {
        /// <summary>
        /// Is used for access to the <see cref="qualelia.Client.Data.ITimeSynchronizer"/>. The ITimeSynchronizer can be used to 
        /// convert a time in local time to server (iDaq) timestamp (microseconds since 1970 January 1.) as used in the ChannelData classes.
        /// This functions also does conversions concerning daylight saving time.
        /// 
        /// Do not save the shell object anywhere. All data that a view needs should be stored by himself. The TimeSynchronizer 
        /// should not be used when the View of is noe of the file or server. In this case this can avoid problems because the TimeSynchronizer object
        /// might be not proper accessible later.
        /// </summary>
        ITimeSynchronizer TimeSynchronizer { get; }

        /// <summary>
        /// This allows to access the AddReferences, RemoveReferences and IsDigital Functions. Since this functions needs to be created when the 
        /// communication_interface is instantiated this should not be saved somewhere. 
        /// </summary>
        IDataProvider DataProvider { get; }

        /// <summary>
        /// Returns the imagelist (Analog, Digital, Vector, Camera images) which is used in the ChannelTrees of the view.
        /// </summary>
        ImageList GetChannelImageList();

        /// <summary>
        /// If the view needs to paste from clipboard this function is used to check for a valid id.
        /// </summary>
        string GetChannelIdFromClipboard(IDataObject dataObject);

        /// <summary>
        /// Style the given control to the default look. This function is cruicial when the Plugin should fit into the design. Was not true in previous versions of this shell.
        /// For Controls this takes a <seealso cref="Control"/>.
        /// For ListViewItem this takes a <seealso cref="ListViewItem"/>.
        /// All the other Stuff (System.Drawing) was not really needed yet.
        /// <code>
        /// Button btnOk = new Button();
        /// // Blabla some initialization code..
        /// _viewHost.Style(btnOk);
        /// </code>
        /// </summary>
        /// <param name="control">The System.Windows.Form.* Which is to be Styled</param>
        void Style(object control);

        /// <summary>
        /// Help file namespace that plug-ins can use to open the shell's help.
        /// </summary>
        string HelpNamespace { get; }

    }
    /// <summary>
    /// Adds channel tree creation to the basic host.
    /// </summary>
    public interface IViewHost2 : IViewHost
    {
        /// <summary>
        /// Create a Channel tree in the shell
        /// </summary>
        IChannelTree CreateChannelTree();
    }
    /// <summary>
    /// This allows to access standard functions of the shell. All this functions are available
    /// to all view plugins.
    /// </summary>
    public interface IViewHost3 : IViewHost2, IViewHost
    {
        /// <summary>
        /// Get a service from the shell
        /// </summary>
        /// <remarks>
        /// If you are good, it is possible to cast the result to IDaqConnectionManager2.
        /// </remarks>
        object GetService(Type type);
    }
}
