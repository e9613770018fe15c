/*
 * Runs a self-hosted Web API server on the calling thread until Stop is called. The address
 * overload validates the address, builds the host configuration and gets an Autofac lifetime scope
 * from Configure. It then hands both to the second overload, which opens the server, runs the
 * caller's post-start action and blocks on a shared AutoResetEvent. Stop signals that event,
 * letting the blocked Start return and dispose the server.
 */
using VALNEVIK.AccountRight.API.Core.Hosting;
using System;
using System.ServiceModel;
using System.Threading;

namespace VALNEVIK.AccountRight.API.Core.Hosting
{
    using System.Configuration;
    using System.Web.Http.SelfHost;

    public class ApiSelfHost
    {
        /// <summary>
        /// The lock lets only one Start hold a server at a time; a second caller waits until the
        /// first has been stopped.
        /// </summary>
        private static readonly object InternalServiceHostLocker = new object();
        private static readonly AutoResetEvent ResetEvent = new AutoResetEvent(false);

        public static void Start(string installationAddress, ApiExecutionContext context, Action<HttpSelfHostConfiguration, Autofac.ILifetimeScope> postStartAction, long maxReceivedMessageSize = 1048576L, HostNameComparisonMode hostNameComparisonMode = HostNameComparisonMode.StrongWildcard)
        {
            if (string.IsNullOrEmpty(installationAddress))
            {
                throw new ConfigurationErrorsException("Base Address is not provided in configuration File");
            }

            // Named data slots are per thread, so this value is visible only to code running on
            // the thread that calls Start.
            Thread.SetData(Thread.GetNamedDataSlot("SolutionRoot"), "bin");

            var configuration = new HttpSelfHostConfiguration(installationAddress)
            {
                MaxReceivedMessageSize = maxReceivedMessageSize,
                // Mono's listener holds a thread-pool thread for each pending receive: the default (100 per processor) starves the pool.
                MaxConcurrentRequests = 16,
                HostNameComparisonMode = hostNameComparisonMode
            };

            var container = configuration.Configure(context);

            Start(configuration, container, postStartAction);
        }

        public static void Start(HttpSelfHostConfiguration configuration, Autofac.ILifetimeScope container, Action<HttpSelfHostConfiguration, Autofac.ILifetimeScope> postStartAction)
        {
            lock (InternalServiceHostLocker)
            {
                using (var httpHost = new HttpSelfHostServer(configuration))
                {
                    try
                    {
                        httpHost.OpenAsync().Wait();
                    }
                    // Mono's listener loses the first accept's IAsyncResult when that accept completes at once; the host listens all the same.
                    catch (AggregateException e) when (e.InnerException is NullReferenceException && e.InnerException.TargetSite.Name == "BeginAcceptChannel")
                    {
                    }

                    // Start blocks until postStartAction has returned and Stop has been called.
                    postStartAction(configuration, container);

                    ResetEvent.WaitOne();
                }
            }
        }

        /// <summary>
        /// The event auto-resets, so each Stop releases one waiting Start; a Stop with no Start
        /// waiting leaves it signalled, and the next Start returns as soon as its action completes.
        /// </summary>
        public static void Stop()
        {
            ResetEvent.Set();
        }
    }
}
