/*
 * Serializable ViewObjectInfo subtype that only forwards plugin type and view info to its base.
 */
using System;

namespace qualelia.Client.View.Plr
{
    [Serializable]
    internal class SpecialViewObjectInfo : ViewObjectInfo
    {
        public SpecialViewObjectInfo(string pluginType, ViewInfo info) : base(pluginType, info) { }
    }
}
