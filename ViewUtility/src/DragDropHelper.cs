using System.Windows.Forms;
using qualelia.Client.View;

namespace qualelia.View.Utility
{
    /// <summary>Reads channel ids from drag and drop data.</summary>
    public static class DragDropHelper
    {
        public static bool IsDragObjectSupported(IDataObject data, IViewHost host)
        {
            string[] ids = GetIds(data, host);
            return ids != null && ids.Length > 0;
        }

        /// <summary>
        /// The ids of a <see cref="ChannelDragObject"/>, or the id the host finds in the data.
        /// </summary>
        public static string[] GetIds(IDataObject data, IViewHost host)
        {
            if (data == null)
                return null;
            if (data.GetDataPresent(typeof(ChannelDragObject)))
            {
                ChannelDragObject obj = data.GetData(typeof(ChannelDragObject)) as ChannelDragObject;
                if (obj != null && obj.Ids != null)
                    return obj.Ids;
            }
            if (host != null)
            {
                string id = host.GetChannelIdFromClipboard(data);
                if (!string.IsNullOrEmpty(id))
                    return new string[] { id };
            }
            return null;
        }
    }
}
