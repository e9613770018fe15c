/*
 * Loads Autofac modules from assemblies inside an AppDomain and builds the container stored for
 * that domain. Callers register assemblies first and then call Build; Container stays null until
 * Build has run.
 */
using System;
using System.Reflection;
using Autofac;

namespace VALNEVIK.AccountRight.API.Core.DomainMgmt
{
    public class DomainInitialiser : MarshalByRefObject
    {
        private readonly ContainerBuilder _builder = new ContainerBuilder();

        public static IContainer Container { get; private set; }

        public void RegisterAssemblyModules(string[] assemblyPaths)
        {
            foreach (var assemblyPath in assemblyPaths)
            {
                // LoadFrom loads each path into the load-from context of the current AppDomain.
                var assembly = Assembly.LoadFrom(assemblyPath);
                _builder.RegisterAssemblyModules(assembly);
            }
        }

        public void Build()
        {
            Container = _builder.Build();
        }

        /// <summary>
        /// A null lease means the remoted object never expires while its domain lives.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
