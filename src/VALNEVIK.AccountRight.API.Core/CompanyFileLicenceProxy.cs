/*
 * Answers whether a company file is read-only by opening it through the factory delegate, asking
 * the licence repository, then disposing it. The work runs through the HandleUnexpectedException
 * extension, and the proxy's remoting lifetime comes from DisposableMarshalByRefObject.
 */
using VALNEVIK.AccountRight.API.Core.DomainMgmt;
using VALNEVIK.AccountRight.API.Core.Extensions;
using System;
using VALNEVIK.AccountRight.API.Core.Interfaces;
using VALNEVIK.AccountRight.API.Core.Domain;

namespace VALNEVIK.AccountRight.API.Core
{
	public class CompanyFileLicenceProxy : DisposableMarshalByRefObject, ICompanyFileLicenceProxy
    {
        private Func<IApiCompanyFile> CreateCompanyFile
        { get; set; }

        private ICompanyFileLicenceRepository<IApiCompanyFile> Repository
        { get; set; }

        public CompanyFileLicenceProxy(Func<IApiCompanyFile> createCompanyFileFunc, ICompanyFileLicenceRepository<IApiCompanyFile> repository)
        {
            CreateCompanyFile = createCompanyFileFunc;
            Repository = repository;
        }

        public bool IsCompanyFileReadOnly()
        {
            return HandleUnexpectedException(() =>
                {
                    // The using block disposes the opened file even when the repository check
                    // throws.
                    using (var openCompanyFile = CreateCompanyFile())
                    {
                        return Repository.IsReadOnly(openCompanyFile);
                    }
                });
        }

        protected T HandleUnexpectedException<T>(Func<T> makeCall)
        {
            return makeCall.HandleUnexpectedException();
        }
    }
}
