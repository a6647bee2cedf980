/*
 * Remotable provider, reached by reference through MarshalByRefObject, that passes a caller's
 * continue mode on to the request handler it was built with.
 */
using System;

using qualelia;

/// <summary>
/// Request info provider for the HP-CI interface.
/// </summary>
internal class LeasedRequestInfoProvider : MarshalByRefObject, IHPCiRequestInfoProvider
{
    private AdvRequestHandler m_requestHandler;
    private DateTime m_startTime;

    public LeasedRequestInfoProvider(AdvRequestHandler requestHandler, DateTime startTime)
    {
        m_requestHandler = requestHandler;
        // initialize timeout in 3 minutes
        m_startTime = startTime.Add(TimeSpan.FromSeconds(177));
    }

    public virtual CHPCiRequestInfo GetInfo()
    {
        return m_requestHandler.GetRequestInfo(m_startTime);
    }

    public virtual void Close(ContinueModeEnum continueMode)
    {
        m_requestHandler.SetContinueMode(continueMode);
    }
}
