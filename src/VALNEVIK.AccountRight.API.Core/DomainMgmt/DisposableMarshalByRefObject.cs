/*
 * Base for remoting objects whose lease starts at 20 seconds, is renewed by 20 seconds on each
 * call and has a ProxySponsor registered on it. Dispose, or the finalizer when Dispose was never
 * called, unregisters that sponsor and disconnects the object from remoting. The _disposed flag
 * makes later calls do nothing.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;

namespace VALNEVIK.AccountRight.API.Core.DomainMgmt
{
	public abstract class DisposableMarshalByRefObject : MarshalByRefObject, IDisposable
    {
        private readonly ISponsor _sponsor;
        private bool _disposed;

        protected DisposableMarshalByRefObject()
        {
            _sponsor = new ProxySponsor();
        }

        ~DisposableMarshalByRefObject()
        {
            Dispose(false);
        }

        private void Disconnect()
        {
            ILease lease = RemotingServices.GetLifetimeService(this) as ILease;
            if (lease != null)
            {
                lease.Unregister(_sponsor);
            }

            RemotingServices.Disconnect(this);
        }

        /// <summary>
        /// Sealed so subclasses keep these lease settings; a lease past its Initial state can no
        /// longer be configured and is returned as is.
        /// </summary>
        public sealed override object InitializeLifetimeService()
        {
            ILease lease = base.InitializeLifetimeService() as ILease;
            if (lease != null && lease.CurrentState == LeaseState.Initial)
            {
                lease.InitialLeaseTime = TimeSpan.FromSeconds(20);
                lease.SponsorshipTimeout = TimeSpan.FromSeconds(20);
                lease.RenewOnCallTime = TimeSpan.FromSeconds(20);
                lease.Register(_sponsor);
            }

            return lease;
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <summary>
        /// The flag makes repeated Dispose calls do nothing; Disconnect runs whether called from
        /// Dispose or the finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if(_disposed)
            {
                return;
            }

            Disconnect();
            _disposed = true;
        }
    }
}
