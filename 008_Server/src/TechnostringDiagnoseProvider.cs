/*
 * Remote technostring diagnose object whose lease, set up once in the Initial state, lasts 120
 * seconds, renews to 120 seconds on each call, and waits up to 10 seconds for the sponsor held in
 * its field.
 */
using System;
using System.Runtime.Remoting.Lifetime;
using qualelia;
using qualelia.Logging;
using qualelia.Server;

internal partial class TechnostringDiagnoseProvider : MarshalByRefObject, ITechnostringDiagnoseProvider
{
	protected PdaServer2 server;

	protected ISponsor sponsor;

	public override object InitializeLifetimeService()
	{
		ILease lease = (ILease)base.InitializeLifetimeService();
		if (lease.CurrentState == LeaseState.Initial)
		{
			TimeSpan initialLeaseTime = TimeSpan.FromSeconds(120.0);
			lease.InitialLeaseTime = initialLeaseTime;
			TimeSpan renewOnCallTime = TimeSpan.FromSeconds(120.0);
			lease.RenewOnCallTime = renewOnCallTime;
			TimeSpan sponsorshipTimeout = TimeSpan.FromSeconds(10.0);
			lease.SponsorshipTimeout = sponsorshipTimeout;
			lease.Register(sponsor);
		}
		return lease;
	}
}
