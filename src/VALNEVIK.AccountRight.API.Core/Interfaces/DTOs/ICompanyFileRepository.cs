/*
 * Lists and finds company files, optionally scoped to a user, and builds validated connection
 * contexts for them.
 */
using System;
using System.Collections.Generic;

namespace VALNEVIK.AccountRight.API.Core.Interfaces.DTOs
{
    public interface ICompanyFileRepository
    {
        IEnumerable<CompanyFileEntity> GetCompanyFiles(Guid? myDotUserId = null);

        CompanyFileEntity GetCompanyFileById(Guid companyFileId, Guid? myDotUserId = null);

        CompanyFileConnectionContext CreateAndValidate(Guid companyFileId, string username, string password, Guid? myDotUserId = null);

        void MaintainCompanyFile(CompanyFileConnectionContext ctx);
    }
}
