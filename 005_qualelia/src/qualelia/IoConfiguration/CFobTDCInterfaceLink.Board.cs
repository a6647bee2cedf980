/*
 * The missing half of CFobTDCInterfaceLink: InitDefaults() gives a new link its empty station names and
 * software version (LoadFromXml falls back on them). The link's shared memory is on the TDC
 * board, a device that is not here: GetMemory gives none.
 */
using System;

namespace qualelia.IoConfiguration
{
    public partial class CFobTDCInterfaceLink
    {
        protected void InitDefaults()
        {
            ownName = String.Empty;
            partnerName = String.Empty;
            softwareVersion = String.Empty;
            bAutoDisableSignals = false;
        }

        public unsafe void* GetMemory()
        {
            return null;
        }

        /// <summary>the rack name of this side (setting TDC_BgtName)</summary>
        public string BgtName
        {
            get { SettingEntry setting = IoMap.GetSetting("TDC_BgtName"); return setting == null ? string.Empty : setting.str; }
        }
    }
}
