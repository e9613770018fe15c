// Stand-in for the AccountRight engine's library assemblies (VALNEVIK.Huxley.*), which can't be had here: they ship only with an AccountRight install.
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.Library.MetadataCache.Model;

namespace VALNEVIK.Huxley.Library.MetadataCache
{
    /// <summary>
    /// The metadata of the company files in the library.
    /// </summary>
    public interface IMetadataCacheService
    {
        CompanyFile GetCompanyFileByApiId(Guid apiId);

        IEnumerable<CompanyFile> GetAllCompanyFiles();
    }
}
