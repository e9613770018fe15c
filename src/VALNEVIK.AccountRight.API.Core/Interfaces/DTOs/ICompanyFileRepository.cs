using System;
using System.Collections.Generic;

namespace VALNEVIK.AccountRight.API.Core.Interfaces.DTOs
{
    /// <summary>
    /// The company files of the library and the connection contexts to open them.
    /// </summary>
    public interface ICompanyFileRepository
    {
        IEnumerable<CompanyFileEntity> GetCompanyFiles(Guid? myDotUserId = null);

        CompanyFileEntity GetCompanyFileById(Guid companyFileId, Guid? myDotUserId = null);

        /// <summary>
        /// Builds the connection context of a company file; throws <see cref="ResourceNotFoundException"/> when the file is unknown.
        /// </summary>
        CompanyFileConnectionContext CreateAndValidate(Guid companyFileId, string username, string password, Guid? myDotUserId = null);

        void MaintainCompanyFile(CompanyFileConnectionContext ctx);
    }
}
