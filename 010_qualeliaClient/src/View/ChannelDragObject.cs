/*
 * A serializable drag payload of channel ids; the single-id constructor wraps the id in a
 * one-element array.
 */
using System;

namespace qualelia.Client.View
{
    [Serializable]
    public class ChannelDragObject
    {
        public string[] Ids;
        public ChannelDragObject(string id) { Ids = new string[] { id }; }
        public ChannelDragObject(string[] ids) { Ids = ids; }
    }
}
