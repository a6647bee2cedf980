/*
 * Forwards request-info calls to an IoRequestHandler: Close sets its continue mode, and GetInfo
 * asks it for info using a deadline fixed at construction.
 */
using System;

internal partial class RequestInfoProvider3 : MarshalByRefObject, qualelia.IHPCiRequestInfoProvider
{
	private IoRequestHandler m_DataInterface;
	private DateTime m_Timeout;

	public RequestInfoProvider3(IoRequestHandler dataInterface, DateTime requestTime)
	{
		m_DataInterface = dataInterface;
		// The deadline is the request time plus 177 seconds, e.g. 10:00:00 gives 10:02:57.
		TimeSpan timeoutSpan = TimeSpan.FromSeconds(177);
		m_Timeout = requestTime + timeoutSpan;
	}

	public virtual void Close(qualelia.ContinueModeEnum continueMode)
	{
		m_DataInterface.SetContinueMode(continueMode);
	}

	public virtual qualelia.CHPCiRequestInfo GetInfo()
	{
		return m_DataInterface.GetRequestInfo(m_Timeout);
	}
}
