using System;
using System.Runtime.Remoting.Lifetime;

namespace VALNEVIK.AccountRight.API.Core.DomainMgmt
{
    /// <summary>
    /// Keeps a remoted proxy alive for as long as it is registered on the proxy's lease
    /// (until the proxy is disposed of).
    /// </summary>
    public class ProxySponsor : MarshalByRefObject, ISponsor
    {
        public TimeSpan Renewal(ILease lease)
        {
            return lease.RenewOnCallTime;
        }
    }
}
