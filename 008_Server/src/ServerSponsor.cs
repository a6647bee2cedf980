/*
 * Renews a sponsored lease by its initial time while the server is Connected; otherwise returns
 * zero, letting it expire.
 */
using System;
using System.Runtime.Remoting.Lifetime;
using qualelia;

internal class ServerSponsor : ISponsor
{
	protected PdaServer2 server;

	public ServerSponsor(PdaServer2 server)
	{
		this.server = server;
	}

	public virtual TimeSpan Renewal(ILease lease)
	{
		if (server.Connected)
		{
			return lease.InitialLeaseTime;
		}
		return TimeSpan.FromSeconds(0.0);
	}
}
