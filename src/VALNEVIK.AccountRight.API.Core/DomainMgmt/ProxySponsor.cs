/*
 * A remoting sponsor that keeps the leases it sponsors alive.
 */
using System;
using System.Runtime.Remoting.Lifetime;

namespace VALNEVIK.AccountRight.API.Core.DomainMgmt
{
    public class ProxySponsor : MarshalByRefObject, ISponsor
    {
        public TimeSpan Renewal(ILease lease)
        {
            // Each renewal grants the lease's own per-call renewal time.
            return lease.RenewOnCallTime;
        }
    }
}
