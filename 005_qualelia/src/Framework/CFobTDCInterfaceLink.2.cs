/*
 * The missing half of CFobTDCInterfaceLink: a() gives a new link its empty station names and
 * software version (LoadFromXml falls back on them).
 */
using System;

namespace qualelia.IoConfiguration
{
    public partial class CFobTDCInterfaceLink
    {
        protected void a()
        {
            ownName = String.Empty;
            partnerName = String.Empty;
            softwareVersion = String.Empty;
            bAutoDisableSignals = false;
        }
    }
}
