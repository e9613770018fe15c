// Stand-in for AccountRight's adapter assembly (VALNEVIK.AccountRight.API.Adapter.dll), which ships with an AccountRight install and can't be had here.
using System;
using VALNEVIK.AccountRight.API.Core.Interfaces;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;

namespace VALNEVIK.AccountRight.API.Adapter
{
    /// <summary>
    /// Opens the company file named by a connection context (its DatabaseName is the file's full path) with the
    /// context's credentials.
    /// </summary>
    public class CompanyFileInstantiator : ICompanyFileInstantiator
    {
        public IApiCompanyFile CreateCompanyFileInstance(CompanyFileConnectionContext connectionContext)
        {
            if (connectionContext == null)
            {
                throw new ArgumentNullException("connectionContext");
            }

            return ApiCompanyFile.Open(connectionContext.DatabaseName, connectionContext.Username, connectionContext.Password);
        }
    }
}
