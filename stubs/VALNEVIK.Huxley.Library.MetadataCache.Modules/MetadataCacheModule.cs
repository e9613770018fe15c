// Stand-in for the AccountRight engine's library assemblies (VALNEVIK.Huxley.*), which can't be had here: they ship only with an AccountRight install.
using Autofac;

namespace VALNEVIK.Huxley.Library.MetadataCache.Modules
{
    /// <summary>
    /// Registers the company file metadata service.
    /// </summary>
    public class MetadataCacheModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<MetadataCacheService>().As<IMetadataCacheService>();
        }
    }
}
