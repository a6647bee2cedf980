/*
 * Turns clipboard or drag-and-drop data into one drop payload for the graph manager and answers
 * questions about it. Extraction tries a stored GraphManDragObject first, then a
 * ChannelDragObject, and last clipboard text that the view host resolves to a channel id.
 * IsDragObjectSupported checks the same formats in a different order and refuses a graph object
 * whose manager belongs to another view host.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using qualelia.Client.View;


namespace qualelia.View.GraphMan
{
    public class GraphManDragObject
    { // The attributes are public, because the attribute of a clipboard object can not be set.
        public qualelia.View.Common.IDragDropObject DragObject;
        IViewHost host;

        public GraphManDragObject(qualelia.View.Common.IDragDropObject obj, IViewHost host)
        {
            DragObject = obj;
            this.host = host;
        }

        /// <summary>
        /// A single id becomes one ChannelRef, and any other count goes into a SignalIdDragList.
        /// For example, three ids give a list of three, and zero ids give an empty list. The host
        /// field is not set on this path.
        /// </summary>
        private GraphManDragObject(ChannelDragObject channelDrag, IViewHost host)
        {
            if (channelDrag.Ids.Length == 1)
                DragObject = ChannelRef.CreateChannelRef(channelDrag.Ids[0], host);
            else
            {
                SignalIdDragList sid = new SignalIdDragList(host);
                sid.AddRange(channelDrag.Ids);
                DragObject = sid;
            }
        }

        public static GraphManDragObject ExtractDragObjectFromClipboard(IDataObject dataObject, IViewHost viewHost)
        {
            GraphManDragObject g = null;
            // When both formats are present, the stored GraphManDragObject takes precedence over
            // the ChannelDragObject.
            if (dataObject.GetDataPresent(typeof(GraphManDragObject).FullName))
                g = ((GraphManDragObject)dataObject.GetData(typeof(GraphManDragObject).FullName));
            else if (dataObject.GetDataPresent(typeof(ChannelDragObject).FullName))
            {
                ChannelDragObject channelDrag = (ChannelDragObject)dataObject.GetData(typeof(ChannelDragObject).FullName);
                g = new GraphManDragObject(channelDrag, viewHost);
            }
            else
            {
                //try text
                string channelId = viewHost.GetChannelIdFromClipboard(dataObject);
                // If the text yields a null or empty id, g stays null, so callers get null when no
                // format matches.
                if (channelId != null && channelId.Length > 0)
                    g = new GraphManDragObject(ChannelRef.CreateChannelRef(channelId, viewHost), viewHost);
            }
            return g;
        }

        /// <summary>
        /// Returns whether the data object holds a supported drag object.
        /// </summary>
        /// <param name="dataObject">The data object to check.</param>
        /// <param name="viewHost">The view host the drop belongs to.</param>
        public static bool IsDragObjectSupported(IDataObject dataObject, IViewHost viewHost)
        {
            // A ChannelDragObject is accepted without checking its ids. Because it is tested
            // first, data that carries both formats is accepted even if the graph object comes
            // from another host.
            if (dataObject.GetDataPresent(typeof(ChannelDragObject).FullName))
                return true;
            else if (dataObject.GetDataPresent(typeof(GraphManDragObject).FullName))
            {
                GraphManDragObject g = ((GraphManDragObject)dataObject.GetData(typeof(GraphManDragObject).FullName));
                // An object with no current manager, such as a ChannelRef with no yAxis, is
                // accepted. One whose manager has a different view host instance is refused.
                if (g.CurrentGraphManager != null && g.CurrentGraphManager.ViewHost != viewHost)
                    return false;
                return true;
            }
            else
            {
                string chName = viewHost.GetChannelIdFromClipboard(dataObject);
                return (chName != null && chName.Length > 0);
            }
        }

        /// <summary>
        /// The manager is found from the wrapped object's type: through the yAxis of a ChannelRef,
        /// or directly from a YAxis or Graph. Any other type gives null.
        /// </summary>
        public GraphManager CurrentGraphManager
        {
            get
            {
                if (DragObject is ChannelRef)
                {
                    ChannelRef chRef = ((ChannelRef)DragObject);
                    if (chRef.yAxis != null)
                        return chRef.yAxis.manager;
                    return null;
                }
                else if (DragObject is YAxis)
                {
                    YAxis y = (YAxis)DragObject;
                    return y.manager;
                }
                else if (DragObject is Graph)
                {
                    Graph g = (Graph)DragObject;
                    return g.manager;
                }
                return null;
            }
        }

        /// <summary>
        /// Returns true for a VectorChannelRef, for a YAxis whose graph is a Graph2D, or for a
        /// Graph2D itself. A ChannelRef that is not a vector returns false before the final check
        /// is reached.
        /// </summary>
        public bool ContainsVector
        {
            get
            {
                if (DragObject is ChannelRef)
                    return DragObject is VectorChannelRef;
                else if (DragObject is YAxis)
                    return ((YAxis)DragObject).graph is Graph2D;
                return DragObject is Graph2D;
            }
        }
    }
    
}
