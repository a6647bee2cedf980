/*
 * Exposes a report manager to remoting clients. As a MarshalByRefObject it is called by reference
 * through a proxy. Status queries are forwarded to BuildRequestInfo, and the client's continue
 * choice is forwarded to Continue.
 */
using System;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using qualelia;

using qualeliaHW;
using qualelia.IoConfiguration;

/// <summary>
/// implementation of RemoteInterface to manage MarshalByRefObject instances
/// </summary>
class RequestInfoProvider : MarshalByRefObject, ISDCRequestInfoProvider
{
    private SdcReportManager m_sdc;
    public RequestInfoProvider(SdcReportManager sdc)
    {
        m_sdc = sdc;
    }

    public CSDCRequestInfo GetInfo()
    {
        return m_sdc.BuildRequestInfo();
    }

    public void Close(ContinueModeEnum continueMode)
    {
        m_sdc.Continue(continueMode);
    }
}
