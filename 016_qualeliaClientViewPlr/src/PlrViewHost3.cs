/*
 * Wraps an IViewHost3 and forwards each member to it unchanged, except GetService, which answers
 * requests for IViewContainer with the container given at construction and passes every other type
 * on to the wrapped host.
 */
using System;
using System.Windows.Forms;
using qualelia.Client.Data;

namespace qualelia.Client.View.Plr
{
    /// <summary>
    /// Wrapper for IViewHost3
    /// Allows to override / intercept method calls for IViewHost3
    /// </summary>
    class PlrViewHost3 : IViewHost3
    {
        private IViewHost3 host3;
        private IViewContainer viewContainer;

        public PlrViewHost3(IViewHost3 host3, IViewContainer viewContainer)
        {
            // Only host3 is checked, so construction fails here rather than on the first forwarded
            // call; viewContainer may be null and is then returned as null from GetService.
            if (host3 == null)
            {
                throw new NullReferenceException();
            }

            this.host3 = host3;
            this.viewContainer = viewContainer;
        }

        public ITimeSynchronizer TimeSynchronizer
        {
            get { return host3.TimeSynchronizer; }
        }

        public IDataProvider DataProvider
        {
            get { return host3.DataProvider; }
        }

        public ImageList GetChannelImageList()
        {
            return host3.GetChannelImageList();
        }

        public string GetChannelIdFromClipboard(IDataObject dataObject)
        {
            return host3.GetChannelIdFromClipboard(dataObject);
        }

        public void Style(object control)
        {
            host3.Style(control);
        }

        public string HelpNamespace
        {
            get { return host3.HelpNamespace; }
        }

        public IChannelTree CreateChannelTree()
        {
            return host3.CreateChannelTree();
        }

        public object GetService(Type type)
        {
            // Checked before delegating, so the wrapped host is never asked for IViewContainer;
            // only an exact type match is intercepted, and any other requested type goes to the
            // host.
            if (type == typeof(IViewContainer))
            {
                return viewContainer;
            }
            return host3.GetService(type);
        }
    }
}
