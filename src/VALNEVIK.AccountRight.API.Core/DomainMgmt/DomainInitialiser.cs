using System;
using System.Reflection;
using Autofac;

namespace VALNEVIK.AccountRight.API.Core.DomainMgmt
{
    /// <summary>
    /// Created inside a version AppDomain: loads the adapter assemblies of the AccountRight installation and
    /// builds the <see cref="Container"/> the proxies of that AppDomain resolve their repositories from.
    /// </summary>
    public class DomainInitialiser : MarshalByRefObject
    {
        private readonly ContainerBuilder _builder = new ContainerBuilder();

        /// <summary>
        /// The container of the current AppDomain; null until <see cref="Build"/> has run.
        /// </summary>
        public static IContainer Container { get; private set; }

        /// <summary>
        /// Loads each adapter assembly and registers its Autofac modules.
        /// </summary>
        public void RegisterAssemblyModules(string[] assemblyPaths)
        {
            foreach (var assemblyPath in assemblyPaths)
            {
                var assembly = Assembly.LoadFrom(assemblyPath);
                _builder.RegisterAssemblyModules(assembly);
            }
        }

        /// <summary>
        /// Builds the registered modules into <see cref="Container"/>.
        /// </summary>
        public void Build()
        {
            Container = _builder.Build();
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
