// Stand-in for the AccountRight engine's library assemblies (VALNEVIK.Huxley.*), which can't be had here: they ship only with an AccountRight install.
using System;

namespace VALNEVIK.Huxley.Library.API
{
    /// <summary>
    /// AccountRight Server's library service: the company files of a shared library.
    /// </summary>
    public interface ILibraryService
    {
        CompanyFileInfo GetCompanyFileInfoById(Guid companyFileId);

        CompanyFileInfo[] GetCompanyFilesInfo();

        string GetServerRootpath();
    }
}
