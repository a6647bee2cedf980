/*
 * Exposes a request context over .NET remoting. Deriving from MarshalByRefObject means callers get
 * a proxy. Both methods forward to the context.
 */
using System;
using System.Runtime.Remoting;

internal class RequestInfoProvider2 : MarshalByRefObject, qualelia.IHPCiRequestInfoProvider
{
	public virtual void Close(qualelia.ContinueModeEnum continueMode)
	{
		this.context.Close(continueMode);
	}

	public virtual qualelia.CHPCiRequestInfo GetInfo()
	{
		return this.context.GetRequestInfo(this.expiry);
	}

	public RequestInfoProvider2(RequestContext context, DateTime start)
	{
		this.context = context;
		// The expiry is fixed 177 seconds after the start time and passed to every GetInfo call.
		this.expiry = start + TimeSpan.FromSeconds(177.0);
	}

	private RequestContext context;

	private DateTime expiry;
}
