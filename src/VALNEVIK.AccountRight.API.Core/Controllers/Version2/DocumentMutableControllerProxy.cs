/*
 * Adds document download to the mutable proxy. GetDocument works only when the repository given to
 * either constructor also implements IGetDocument. Otherwise it reports the call as not found.
 */
using System;
using VALNEVIK.AccountRight.API.Core.Domain;
using VALNEVIK.AccountRight.API.Core.Domain.Exceptions;
using VALNEVIK.AccountRight.API.Core.Interfaces;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;

namespace VALNEVIK.AccountRight.API.Core.Controllers.Version2
{
    /// <summary>
    /// Defines behaviour that controls VALNEVIK.AccountRight.API.Core.Domain.IEntityUid type entities that expose
    /// if they support documents between the Web API layer and the Domain layer
    /// </summary>
    /// <typeparam name="T">The entity type</typeparam>
    public class DocumentMutableControllerProxy<T> : MutableControllerProxy<T>, IDocumentMutableControllerProxy where T : class, IEntityUid, IUriEntity
    {
        public DocumentMutableControllerProxy(IApiRequestContext requestContext, Func<IApiCompanyFile> createCompanyFileInstance, IRepository2<IApiCompanyFile, T, string> repository)
            : base(requestContext, createCompanyFileInstance, repository)
        {
        }

        public DocumentMutableControllerProxy(IApiRequestContext requestContext, Func<IApiCompanyFile> createCompanyFileInstance, IRepository3<IApiCompanyFile, T, string> repository)
            : base(requestContext, createCompanyFileInstance, repository)
        {
        }

        public byte[] GetDocument(string id, Uri uri)
        {
            // This check runs outside HandleUnexpectedException and before any company file is
            // opened, so an entity type without document support fails fast with CallNotFound.
            var repository = Repository as IGetDocument<IApiCompanyFile>;
            if (repository == null)
                throw new ResourceNotFoundException(ResourceNotFoundErrorCode.CallNotFound);

            return HandleUnexpectedException(() =>
            {
                // A company file instance is created for this one call and disposed once the bytes
                // are returned. The id must parse as a Guid, so a non-Guid string throws inside
                // the wrapped call.
                using (var hostingCompanyFileInstance = CreateCompanyFileInstance())
                    return repository.GetDocument(hostingCompanyFileInstance, new Guid(id), uri);
            });
        }
    }

}
