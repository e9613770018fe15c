/*
 * Saves, updates and deletes entities for a company file, building on the read-only proxy it
 * extends. SaveOrUpdate deserializes the request body and checks it against data-contract rules
 * for the request's API version and HTTP method. It then saves the entity through the repository,
 * sets its Uri, and returns it serialized in the requested format. Known kinds of repository
 * failure are rethrown as this layer's own exception types, and each operation opens a company
 * file and disposes it when done.
 */
namespace VALNEVIK.AccountRight.API.Core.Controllers.Version1
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;

    using Domain;
    using Domain.Validation;

    using VALNEVIK.AccountRight.API.Core.Interfaces;
    using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;

    public class MutableControllerProxy<TEntity> : ReadableControllerProxy<TEntity>, IMutableControllerProxy
        where TEntity : class, IEntity<string>, IUriEntity
    {
        public MutableControllerProxy(IApiRequestContext requestContext, Func<IApiCompanyFile> createCompanyFileInstance, IRepository<IApiCompanyFile, TEntity, string> repository)
            : base(requestContext, createCompanyFileInstance, repository)
        {
        }

        /// <summary>
        /// The constructor accepts only an IRepository, so casting the base Repository property
        /// back gives the same instance with its write methods.
        /// </summary>
        protected IMutableRepository<IApiCompanyFile, TEntity, string> MutableRepository
        {
            get { return Repository as IRepository<IApiCompanyFile, TEntity, string>; }
        }

        public string SaveOrUpdate(Uri requestUri, string serializedEntity, EntityFormat entityFormat, OperationContext operationContext, out bool isNew, out Uri location)
        {
            // Set first because UpdateEntityUri builds the saved entity's Uri from UrlHelper's
            // request.
            UrlHelper = BuildUrlHelper(requestUri);

            using (var companyFile = CreateCompanyFileInstance())
            {
                var entity = DeserializeEntity<TEntity>(serializedEntity, entityFormat);
                ValidateEntity(entity, operationContext.HttpMethod);

                TEntity savedEntity;
                try
                {
                    savedEntity = MutableRepository.Save(companyFile, entity);
                    UpdateEntityUri(savedEntity);
                }
                catch (Exception ex)
                {
                    // A repository conflict becomes a DataChangedConflictException with no details
                    // carried over, and a repository validation failure keeps its results. Any
                    // other exception is rethrown with its stack intact.
                    var optimisticConcurrencyEx = ex as IDataChangedConflictException;
                    if (optimisticConcurrencyEx != null)
                    {
                        throw new DataChangedConflictException();
                    }

                    var validationEx = ex as IValidationException;
                    if (validationEx != null)
                    {
                        throw new ValidationException(validationEx.ValidationResults);
                    }

                    throw;
                }

                // Both out values come from the saved entity, so location is the Uri that
                // UpdateEntityUri has just assigned.
                isNew = savedEntity.IsNew();
                location = savedEntity.Uri;

                return SerializeEntity(savedEntity, entityFormat);
            }
        }

        /// <summary>
        /// The rules depend on the API version read from the domain token and on the operation,
        /// which is the HTTP method. Any result at all fails the request before the repository is
        /// called.
        /// </summary>
        private void ValidateEntity(TEntity instance, string operation)
        {
            IList<System.ComponentModel.DataAnnotations.ValidationResult> validationResults =
                instance.Validate(new Version(RequestContext.HuxleyDomainToken.GetVersionStringByToken()), operation);

            if (validationResults.Any())
            {
                throw new DataContractValidationException(validationResults);
            }
        }

        public void Delete(String id)
        {
            using (var companyFile = CreateCompanyFileInstance())
            {
                MutableRepository.Delete(companyFile, id);
            }
        }
    }
}
