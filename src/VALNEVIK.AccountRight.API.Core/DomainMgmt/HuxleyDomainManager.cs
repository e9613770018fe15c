/*
 * Creates one isolated AppDomain per HuxleyDomainToken, caches it, and routes API requests to
 * proxy objects built inside that domain. GetAppDomain builds each domain once from the paths the
 * discovery helper supplies. It installs an assembly resolver, then runs a DomainInitialiser that
 * registers the installed adapter modules and builds the container; if any of this fails, the
 * domain is unloaded. Each token also gets one cached ProxyFactory living inside its domain. That
 * factory resolves repositories from the domain's container and invokes the requested proxy type's
 * matching constructor by reflection. Both cross-domain helpers override InitializeLifetimeService
 * so their remoting leases never expire.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Authentication;

using Autofac;

using VALNEVIK.AccountRight.API.Core.Base;
using VALNEVIK.AccountRight.API.Core.Domain;
using VALNEVIK.AccountRight.API.Core.Hosting;
using VALNEVIK.AccountRight.API.Core.Interfaces;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;
using VALNEVIK.AccountRight.API.Core.Security;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;

namespace VALNEVIK.AccountRight.API.Core.DomainMgmt
{
    /// <summary>
    /// Every public entry point takes a token and goes through GetProxyFactoryForDomain. That call
    /// creates the domain and its factory on first use, so the first request for a token pays the
    /// whole setup cost.
    /// </summary>
    public class HuxleyDomainManager : IHuxleyDomainManager
    {
        private readonly IDiscoveryHelper _discoveryHelper;

        /// <summary>
        /// Although typed as IDictionary, this is backed by a ConcurrentDictionary, so the
        /// lock-free reads in GetAppDomain are safe. Add still throws on a duplicate key, which is
        /// why domain creation is guarded by _lockDomains.
        /// </summary>
        private readonly IDictionary<HuxleyDomainToken, AppDomain> _appDomains =
            new ConcurrentDictionary<HuxleyDomainToken, AppDomain>();

        /// <summary>
        /// Serialises domain creation only; lookups of existing domains do not take this lock.
        /// </summary>
        private readonly object _lockDomains = new object();

        /// <summary>
        /// Holds one ProxyFactory per token, created lazily inside that token's domain under
        /// _lockFactories.
        /// </summary>
        private readonly IDictionary<HuxleyDomainToken, ProxyFactory> _proxyFactories =
            new ConcurrentDictionary<HuxleyDomainToken, ProxyFactory>();

        private readonly object _lockFactories = new object();

        public HuxleyDomainManager(IDiscoveryHelper discoveryHelper)
        {
            _discoveryHelper = discoveryHelper;
        }

        public AppDomain GetAppDomain(HuxleyDomainToken token)
        {
            // Fast path: once a domain is cached, later calls return it without locking.
            if (_appDomains.ContainsKey(token))
            {
                return _appDomains[token];
            }

            lock (_lockDomains)
            {
                // Re-checks after taking the lock because another thread may have built the domain
                // while this one waited. Without the re-check a second domain would be created and
                // Add would throw on the duplicate key.
                if (_appDomains.ContainsKey(token))
                {
                    return _appDomains[token];
                }

                // Validation runs only on the creation path, so a token that was valid when first
                // used is not re-checked on later calls.
                if (!_discoveryHelper.IsValid(token))
                {
                    throw new AccountRightNotInstalledException();
                }

                // ApplicationBase and PrivateBinPath both point at the installation's bin folder,
                // so the new domain probes that folder first for its assemblies.
                var appDomainSetup = new AppDomainSetup
                {
                    ConfigurationFile = _discoveryHelper.ConfigurationFilePath(token),
                    PrivateBinPath = _discoveryHelper.PrivateBinPath(token),
                    ApplicationBase = _discoveryHelper.PrivateBinPath(token)
                };

                var domain = AppDomain.CreateDomain(token.ToString(), null, appDomainSetup);
                
                try
                {
                    // CodeBase is a file URI; turning it into a local path gives
                    // CreateInstanceFrom the on-disk location of this assembly.
                    var assemblyResolverPath = Path.GetFullPath(new Uri(typeof(AssemblyResolver).Assembly.CodeBase).LocalPath);
                    var assemblyResolverType = typeof(AssemblyResolver).FullName;

                    // The resolver is instantiated inside the new domain, so its constructor hooks
                    // that domain's AssemblyResolve event. Because it derives from
                    // MarshalByRefObject, Unwrap returns a proxy, and the SearchPaths assignment
                    // below reaches the remote instance.
                    var assemblyResolver = (AssemblyResolver)domain.CreateInstanceFrom(
                        assemblyResolverPath, assemblyResolverType).Unwrap();

                    // This must happen before InitialiseDomain, because loading adapter modules
                    // can trigger AssemblyResolve. The resolver filters SearchPaths with Where,
                    // which would throw if SearchPaths were still null.
                    assemblyResolver.SearchPaths = new[] { _discoveryHelper.PrivateBinPath(token) };

                    InitialiseDomain(domain, token);
                }
                catch
                {
                    // A domain that failed to initialise is unloaded, not cached, so a later call
                    // retries from scratch. The bare throw keeps the original exception and its
                    // stack.
                    AppDomain.Unload(domain);
                    throw;
                }

                // The domain is added only after initialisation succeeds, so lock-free readers
                // never see a half-built domain.
                _appDomains.Add(token, domain);

                return _appDomains[token];
            }
        }

        /// <summary>
        /// Runs inside the target domain: registers the adapter assemblies reported for this token,
        /// then builds the container that ProxyFactory later reads through
        /// DomainInitialiser.Container. Registration has to come before Build.
        /// </summary>
        private void InitialiseDomain(AppDomain domain, HuxleyDomainToken token)
        {
            var initialiser = CreateInstanceAndUnwrap<DomainInitialiser>(domain);

            string[] installedAdapterAssembliesPaths = _discoveryHelper.GetInstalledAdapterAssembliesPaths(token);

            initialiser.RegisterAssemblyModules(installedAdapterAssembliesPaths);

            initialiser.Build();
        }

        /// <summary>
        /// The existence check and the creation happen under one lock, so each token gets at most
        /// one factory. Creating the factory goes through GetAppDomain, so this may also create the
        /// domain. The read after the lock is safe because nothing in this class removes entries.
        /// </summary>
        private ProxyFactory GetProxyFactoryForDomain(HuxleyDomainToken token)
        {
            lock (_lockFactories)
            {
                if (!_proxyFactories.ContainsKey(token))
                {
                    _proxyFactories[token] = CreateInstanceAndUnwrap<ProxyFactory>(token);
                }
            }
            return _proxyFactories[token];
        }

        /// <summary>
        /// The proxy is returned as object, so the caller casts it to the proxy type it asked for.
        /// </summary>
        public object ControllerProxyAndUnwrap<TProxy, TEntity>(IApiRequestContext requestContext)
            where TProxy : class, IControllerProxy
            where TEntity : IEntity<string>
        {
            var proxyFactory = GetProxyFactoryForDomain(requestContext.HuxleyDomainToken);
            
            return proxyFactory.CreateControllerProxy<TProxy, TEntity>(requestContext);
        }

        public object Controller2ProxyAndUnwrap<TProxy, TEntity>(IApiRequestContext requestContext)
            where TProxy : class, IControllerProxy
            where TEntity : IEntityUid
        {
            try
            {
                var proxyFactory = GetProxyFactoryForDomain(requestContext.HuxleyDomainToken);

                return proxyFactory.CreateController2Proxy<TProxy, TEntity>(requestContext);
            }
            catch (FileNotFoundException e)
            {
                // A missing file whose name starts with the Version2 controllers assembly is
                // reported as an unsupported resource, because that installation lacks the
                // assembly. Any other missing file is rethrown unchanged.
                if (e.FileName.StartsWith("VALNEVIK.AccountRight.API.Version2.Controllers"))
                {
                    throw new ResourceNotSupportedException(e);
                }

                throw;
            }
        }

        /// <summary>
        /// Loads T's assembly into the given domain by full name and constructs T there using its
        /// parameterless constructor.
        /// </summary>
        private static T CreateInstanceAndUnwrap<T>(AppDomain domain)
        {
            return (T)domain.CreateInstanceAndUnwrap(typeof(T).Assembly.FullName, typeof(T).FullName);
        }

        public ICompanyFileAuthentication GetCompanyFileAuthentication(IApiRequestContext context)
        {
            var factory = GetProxyFactoryForDomain(context.HuxleyDomainToken);

            return factory.CreateAuthenticationProxy<CompanyFileAuthenticationProxy>(context);
        }

        /// <summary>
        /// Goes through GetAppDomain, so asking for an object may first create and initialise the
        /// token's domain.
        /// </summary>
        private T CreateInstanceAndUnwrap<T>(HuxleyDomainToken token)
        {
            return CreateInstanceAndUnwrap<T>(GetAppDomain(token));
        }
        
        public ICompanyFileLicenceProxy GetCompanyFileLicenceProxy(IApiRequestContext context)
        {
            var factory = GetProxyFactoryForDomain(context.HuxleyDomainToken);

            return factory.GetCompanyFileLicenceProxy<CompanyFileLicenceProxy>(context);
        }

        public object OperationProxyAndUnwrap<TOperationProxy, TRequest, TResponse>(IApiRequestContext requestContext)
            where TOperationProxy : IControllerProxy
            where TRequest : class
            where TResponse : class
        {
            var proxyFactory = GetProxyFactoryForDomain(requestContext.HuxleyDomainToken);

            return proxyFactory.CreateOperationProxy<TOperationProxy, TRequest, TResponse>(requestContext);
        }

        /// <summary>
        /// Instances are created inside a child domain, so every DomainInitialiser.Container access
        /// below reads that domain's container, not the host's.
        /// </summary>
        protected class ProxyFactory : MarshalByRefObject
        {
            public TProxy CreateControllerProxy<TProxy, TEntity>(IApiRequestContext requestContext)
                where TProxy : class, IControllerProxy
                where TEntity : IEntity<string>
            {

                // V1API opens a company file from id, username, password and MyDotUserId; every
                // other token opens it from the connection context. Only the factory delegate is
                // built here; the company file is opened when a proxy invokes it. Unlike
                // CreateCompanyFileInstanceFunc, this path performs no SDK13/SDK14 check.
                Func<IApiCompanyFile> createCompanyFileInstance;
                if (requestContext.HuxleyDomainToken == HuxleyDomainToken.V1API)
                {
                    var cfManager = DomainInitialiser.Container.Resolve<ICompanyFilesManager>();

                    createCompanyFileInstance = () => cfManager.CreateCompanyFileInstance(
                        requestContext.CompanyFileId,
                        requestContext.Username,
                        requestContext.Password,
                        requestContext.MyDotUserId);
                }
                else
                {
                    var cfManager = DomainInitialiser.Container.Resolve<ICompanyFileInstantiator>();

                    createCompanyFileInstance = () => cfManager.CreateCompanyFileInstance(
                        requestContext.ConnectionContext);
                }

                // Fallback order: the full repository first, then the read-only one. If neither is
                // registered for TEntity, the request is rejected as unsupported.
                var proxy = CreateControllerProxy<TProxy, TEntity>(requestContext, createCompanyFileInstance);

                if (proxy == null) proxy = CreateReadableProxy<TProxy, TEntity>(requestContext, createCompanyFileInstance);

                if (proxy == null) throw new ResourceNotSupportedException();

                return proxy;
            }

            /// <summary>
            /// The proxy type must declare a public constructor taking exactly (IApiRequestContext,
            /// Func&lt;IApiCompanyFile&gt;, the repository interface). If it does not,
            /// GetConstructor returns null and Invoke fails.
            /// </summary>
            private static TProxy CreateControllerProxy<TProxy, TEntity>(
                IApiRequestContext requestContext, Func<IApiCompanyFile> createCompanyFileInstance)
                    where TProxy : IControllerProxy
                    where TEntity : IEntity<string>
            {
                if (DomainInitialiser.Container.IsRegistered<IRepository<IApiCompanyFile, TEntity, string>>())
                {
                    var repository = DomainInitialiser.Container.Resolve<IRepository<IApiCompanyFile, TEntity, string>>();

                    var ctor = typeof(TProxy).GetConstructor(new[] {
                        typeof(IApiRequestContext),
                        typeof(Func<IApiCompanyFile>),
                        typeof(IRepository<IApiCompanyFile, TEntity, string>)
                    });
                    return (TProxy)ctor.Invoke(new object[] { requestContext, createCompanyFileInstance, repository});
                }
                // A null result here tells the caller to try the next repository kind rather than
                // fail immediately.
                return default(TProxy);
            }

            private static TProxy CreateReadableProxy<TProxy, TEntity>(
                IApiRequestContext requestContext, 
                Func<IApiCompanyFile> createCompanyFileInstance)
                    where TProxy : IControllerProxy
            {
                if (DomainInitialiser.Container.IsRegistered<IReadableRepository<IApiCompanyFile, TEntity, string>>())
                {
                    var repository = DomainInitialiser.Container.Resolve<IReadableRepository<IApiCompanyFile, TEntity, string>>();

                    var ctor = typeof(TProxy).GetConstructor(new[] {
                        typeof(IApiRequestContext),
                        typeof(Func<IApiCompanyFile>),
                        typeof(IReadableRepository<IApiCompanyFile, TEntity, string>)
                    });
                    return (TProxy)ctor.Invoke(new object[] { requestContext, createCompanyFileInstance, repository });
                }
                return default(TProxy);
            }

            /// <summary>
            /// Same pattern as CreateControllerProxy, but for IRepository2 and entities identified
            /// by IEntityUid.
            /// </summary>
            private static TProxy CreateController2Proxy<TProxy, TEntity>(
                IApiRequestContext requestContext,
                Func<IApiCompanyFile> createCompanyFileInstance)
                    where TProxy : IControllerProxy
                    where TEntity : IEntityUid
            {
                if (DomainInitialiser.Container.IsRegistered<IRepository2<IApiCompanyFile, TEntity, string>>())
                {
                    var repository = DomainInitialiser.Container.Resolve<IRepository2<IApiCompanyFile, TEntity, string>>();

                    var ctor = typeof(TProxy).GetConstructor(new[] {
                        typeof(IApiRequestContext),
                        typeof(Func<IApiCompanyFile>),
                        typeof(IRepository2<IApiCompanyFile, TEntity, string>)
                    });
                    return (TProxy)ctor.Invoke(new object[] { requestContext, createCompanyFileInstance, repository });
                }
                return default(TProxy);
            }

            /// <summary>
            /// Third fallback kind, used only by the public CreateController2Proxy when no
            /// IRepository2 is registered.
            /// </summary>
            private static TProxy CreateController3Proxy<TProxy, TEntity>(
                IApiRequestContext requestContext,
                Func<IApiCompanyFile> createCompanyFileInstance)
                    where TProxy : IControllerProxy
                    where TEntity : IEntityUid
            {
                if (DomainInitialiser.Container.IsRegistered<IRepository3<IApiCompanyFile, TEntity, string>>())
                {
                    var repository = DomainInitialiser.Container.Resolve<IRepository3<IApiCompanyFile, TEntity, string>>();

                    var ctor = typeof(TProxy).GetConstructor(new[] {
                        typeof(IApiRequestContext),
                        typeof(Func<IApiCompanyFile>),
                        typeof(IRepository3<IApiCompanyFile, TEntity, string>)
                    });
                    return (TProxy)ctor.Invoke(new object[] { requestContext, createCompanyFileInstance, repository });
                }
                return default(TProxy);
            }

            private static Func<IApiCompanyFile> CreateCompanyFileInstanceFunc(IApiRequestContext requestContext)
            {
                // SDK13 and SDK14 installations reject only V1API. For example, SDK14 with V1API
                // throws CompanyFileVersionNoLongerSupportedException, while SDK14 with any other
                // token falls through to the normal factory.
                switch (requestContext.InstallationContext)
                {
                    case InstallationContext.SDK13:
                    case InstallationContext.SDK14:
                        if (requestContext.HuxleyDomainToken == HuxleyDomainToken.V1API)
                        {
                            throw new CompanyFileVersionNoLongerSupportedException();
                        }
                        break;
                }

                Func<IApiCompanyFile> createCompanyFileInstance;

                if (requestContext.HuxleyDomainToken == HuxleyDomainToken.V1API)
                {
                    var cfManager = DomainInitialiser.Container.Resolve<ICompanyFilesManager>();

                    // The lambda captures requestContext, so its credentials are read each time
                    // the factory is invoked, not when the lambda is created.
                    createCompanyFileInstance = () => cfManager.CreateCompanyFileInstance(
                        requestContext.CompanyFileId,
                        requestContext.Username,
                        requestContext.Password,
                        requestContext.MyDotUserId);
                }
                else
                {
                    var cfManager = DomainInitialiser.Container.Resolve<ICompanyFileInstantiator>();

                    createCompanyFileInstance = () => cfManager.CreateCompanyFileInstance(
                        requestContext.ConnectionContext);
                }
                return createCompanyFileInstance;
            }

            /// <summary>
            /// Unlike the other builders, this one returns default instead of throwing when no
            /// licence repository is registered. Its constructor receives no request context.
            /// </summary>
            public TProxy GetCompanyFileLicenceProxy<TProxy>(IApiRequestContext requestContext)
                where TProxy : IControllerProxy
            {
                Func<IApiCompanyFile> createCompanyFileInstance = CreateCompanyFileInstanceFunc(requestContext);
                
                if (DomainInitialiser.Container.IsRegistered<ICompanyFileLicenceRepository<IApiCompanyFile>>())
                {
                    var repository = DomainInitialiser.Container.Resolve<ICompanyFileLicenceRepository<IApiCompanyFile>>();

                    var ctor = typeof(TProxy).GetConstructor(new[] {
                        typeof(Func<IApiCompanyFile>),
                        typeof(ICompanyFileLicenceRepository<IApiCompanyFile>)
                    });
                    return (TProxy)ctor.Invoke(new object[] { createCompanyFileInstance, repository });
                }
                return default(TProxy);
            }

            public TProxy CreateController2Proxy<TProxy, TEntity>(IApiRequestContext requestContext)
                where TProxy : class, IControllerProxy
                where TEntity : IEntityUid
            {
                // Tries IRepository2, then IRepository3, then the read-only repository, and throws
                // ResourceNotSupportedException only when all three are unregistered.
                var createCompanyFileInstance = CreateCompanyFileInstanceFunc(requestContext);
                var proxy = CreateController2Proxy<TProxy, TEntity>(requestContext, createCompanyFileInstance);

                if (proxy == null) proxy = CreateController3Proxy<TProxy, TEntity>(requestContext, createCompanyFileInstance);

                if (proxy == null) proxy = CreateReadableProxy<TProxy, TEntity>(requestContext, createCompanyFileInstance);

                if (proxy == null) throw new ResourceNotSupportedException();

                return proxy;
            }

            public TOperationProxy CreateOperationProxy<TOperationProxy, TRequest, TResponse>(IApiRequestContext requestContext)
                where TOperationProxy : IControllerProxy
                where TRequest : class
                where TResponse : class
            {
                // The factory is built before the registration check, so an unsupported SDK and
                // V1API combination throws its own exception even for unregistered operations.
                var createCompanyFileInstance = CreateCompanyFileInstanceFunc(requestContext);

                if (DomainInitialiser.Container.IsRegistered<IOperationRepository<IApiCompanyFile, TRequest, TResponse>>())
                {
                    var repository = DomainInitialiser.Container.Resolve<IOperationRepository<IApiCompanyFile, TRequest, TResponse>>();

                    var ctor = typeof(TOperationProxy).GetConstructor(new[] {
                        typeof(IApiRequestContext),
                        typeof(Func<IApiCompanyFile>),
                        typeof(IOperationRepository<IApiCompanyFile, TRequest, TResponse>)
                    });

                    var proxy = (TOperationProxy)ctor.Invoke(new object[] { requestContext, createCompanyFileInstance, repository});

                    if (proxy != null)
                    {
                        return proxy;
                    }
                }
                throw new ResourceNotSupportedException();
            }

            /// <summary>
            /// No registration check is made: if ILogWriter is not registered, Autofac's Resolve
            /// throws rather than this method returning default.
            /// </summary>
            public TProxy CreateAuthenticationProxy<TProxy>(IApiRequestContext ctx) where TProxy : ICompanyFileAuthentication
            {
                var companyFileFactory = CreateCompanyFileInstanceFunc(ctx);

                var logWriter = DomainInitialiser.Container.Resolve<ILogWriter>();

                var ctor = typeof(TProxy).GetConstructor(new []
                {
                    typeof(Func<IApiCompanyFile>),
                    typeof(ILogWriter)
                });
                return (TProxy)ctor.Invoke(new object[] { companyFileFactory, logWriter});
            }

            /// <summary>
            /// Returning null gives the remote object an infinite lease, so its proxy held by the
            /// host domain stays usable for the domain's lifetime.
            /// </summary>
            public override object InitializeLifetimeService()
            {
                return null;
            }
        }

        /// <summary>
        /// Lives in the child domain. Its constructor subscribes to that domain's AssemblyResolve
        /// event, so unresolved loads there fall back to SearchPaths.
        /// </summary>
        protected class AssemblyResolver : MarshalByRefObject
        {
            public AssemblyResolver()
            {
                AppDomain.CurrentDomain.AssemblyResolve += CurrentDomainAssemblyResolve;
            }
            
            public string[] SearchPaths { get; set; }

            private System.Reflection.Assembly CurrentDomainAssemblyResolve(object sender, ResolveEventArgs args)
            {
                // Serialises concurrent resolve callbacks so that two threads do not load the same
                // file at once.
                lock (_lock)
                {
                    foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        if (args.Name == assembly.FullName)
                        {
                            return assembly;
                        }
                    }

                    var assemblyName = new System.Reflection.AssemblyName(args.Name);

                    return SearchPaths.Where(searchPath => searchPath != null)
                                      .Select(searchPath => Path.Combine(searchPath, assemblyName.Name + ".dll"))
                                      .Where(assemblyPath => File.Exists(assemblyPath))
                                      .Select(assemblyPath => System.Reflection.Assembly.LoadFrom(assemblyPath))
                                      .FirstOrDefault();
                }
            }

            public override object InitializeLifetimeService()
            {
                return null;
            }

            private readonly object _lock = new object();
        }
    }
}
