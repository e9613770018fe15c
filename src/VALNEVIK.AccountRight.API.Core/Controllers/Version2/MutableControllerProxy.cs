/*
 * Adds write operations to the readable proxy. SaveOrUpdate deserializes a request body, checks it
 * and saves it, and Delete removes an entity by id. Both go to MutableRepository when the
 * repository is an IRepository2, else to MutableRepository3 for an IRepository3, else throw
 * NotSupportedException. SaveOrUpdate keeps a fixed order: build the UrlHelper, deserialize,
 * reject a null body, let subclasses map the entity, reject a UID that differs from the route id,
 * validate, save, optionally rewrite URIs, then serialize the stored result. ValidateEntity
 * combines Web API data-annotation validation with the entity's own version-aware Validate rules.
 */
using System.Linq;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Metadata.Providers;
using System.Web.Http.Routing;
using System.Web.Http.ModelBinding;
using VALNEVIK.Huxley.Library.Utilities;
using VALNEVIK.AccountRight.API.Core.Base;
using VALNEVIK.AccountRight.API.Core.Configuration;
using VALNEVIK.AccountRight.API.Core.Domain;
using VALNEVIK.AccountRight.API.Core.Domain.Validation;
using VALNEVIK.AccountRight.API.Core.DomainMgmt;
using VALNEVIK.AccountRight.API.Core.Interfaces;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;
using VALNEVIK.AccountRight.API.Core.Utilities.Diagnostics;
using System;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;
using VALNEVIK.AccountRight.API.Core.Utilities.Validation;
namespace VALNEVIK.AccountRight.API.Core.Controllers.Version2
{
    /// <summary>
    /// Defines behaviour that controls VALNEVIK.AccountRight.API.Core.Domain.IEntityUid type entities
    /// between the Web API layer and the Domain layer
    /// </summary>
    /// <typeparam name="TEntity">The entity type</typeparam>
    public class MutableControllerProxy<TEntity> : ReadableControllerProxy<TEntity>, IMutableControllerProxy
        where TEntity : class, IEntityUid, IUriEntity
    {
        /// <summary>
        /// Convenience wrapper property for reverse compatibility
        /// </summary>
        public IMutableRepository2<IApiCompanyFile, TEntity, string> MutableRepository => Repository as IRepository2<IApiCompanyFile, TEntity, string>;
        /// <summary>
        /// This is null unless the repository is an IRepository3. If the repository is both kinds,
        /// the IRepository2 path is the one used by SaveOrUpdate and Delete.
        /// </summary>
        public IMutableRepository3<IApiCompanyFile, TEntity, string> MutableRepository3 => Repository as IRepository3<IApiCompanyFile, TEntity, string>;

        /// <summary>
        /// With a readable-only repository, both wrapper properties stay null unless the object
        /// also implements IRepository2 or IRepository3, and the write methods then throw
        /// NotSupportedException.
        /// </summary>
        public MutableControllerProxy(IApiRequestContext requestContext, Func<IApiCompanyFile> createCompanyFileInstance,
            IReadableRepository<IApiCompanyFile, TEntity, string> repository)
            : base(requestContext, createCompanyFileInstance, repository)
        {
        }
        
        public MutableControllerProxy(IApiRequestContext requestContext, Func<IApiCompanyFile> createCompanyFileInstance,
            IRepository2<IApiCompanyFile, TEntity, string> repository)
            : base(requestContext, createCompanyFileInstance, repository)
        {
        }
        
        public MutableControllerProxy(IApiRequestContext requestContext, Func<IApiCompanyFile> createCompanyFileInstance,
            IRepository3<IApiCompanyFile, TEntity, string> repository)
            : base(requestContext, createCompanyFileInstance, repository)
        {
        }

        /// <summary>
        /// Drops everything up to and including the first dot of a ModelState key. For example,
        /// "instance.Address.City" becomes "Address.City", while "UID" with no dot is kept as is.
        /// </summary>
        private static string GetPath(string key)
        {
            var index = key.IndexOf(".", System.StringComparison.InvariantCulture);
            return index != -1 ? key.Substring(index + 1) : key;
        }

        /// <summary>
        /// The operation is the HTTP method of the request, passed on to the entity's own Validate.
        /// Data-annotation errors are thrown first, and contract rules are checked only when those
        /// pass.
        /// </summary>
        private void ValidateEntity(TEntity instance, string operation)
        {
            // Because of the way that this first section of ModelState validation functions, only THE FIRST
            // nested attribute MUST be defined and non-null. All other after this can be marked, but must have a value. 
            // To mitigate this, we need to remove any Nested ModelErrors if they DO NOT have an error defined. 

            var validator = new BodyModelValidator();

            // Create a model state instance
            var actionContext = new HttpActionContext(new HttpControllerContext { Configuration = new HttpConfiguration() }, new ReflectedHttpActionDescriptor());

            // Validate against the Model State
            if (!validator.Validate(instance, typeof(TEntity), new DataAnnotationsModelMetadataProvider(), actionContext, string.Empty) && !actionContext.ModelState.IsValid)
            {
                // Only keys that actually carry errors are kept, which drops the empty nested
                // entries described above.
                var errors = actionContext.ModelState.Where(e => e.Value.Errors.Any());
                var validatorErrors = Enumerable.Empty<ValidationResult>();

                foreach (var error in errors)
                {
                    var fieldPath = GetPath(error.Key);

                    // Concat is lazy, so the projections for every key are chained together and
                    // evaluated only when materialized below.
                    validatorErrors = validatorErrors.Concat(error.Value.Errors.Select(e =>
                    {
                        var message = e.ErrorMessage;
                        // A plain data-annotation error keeps its message with code 0 and an empty
                        // name. A ValidationResultException supplies the detailed message, code
                        // and name instead.
                        var code = 0;
                        var name = string.Empty;

                        // Detailed Errors
                        var exception = e.Exception as ValidationResultException;
                        if (exception != null)
                        {
                            message = exception.ValidationResult.Message;
                            code = exception.ValidationResult.ErrorCode;
                            name = exception.ValidationResult.Name;
                        }
                        return new ValidationResult(Error.CreateError(code, name, message, fieldPath));
                    }));
                } // end-foreach

                // The chain is materialized once so Any and the exception share the same results.
                // If ModelState was invalid but no errors were collected, execution falls through
                // to the contract rules.
                var validationErrors = (validatorErrors as ValidationResult[] ?? validatorErrors.ToArray());
                if (validationErrors.Any())
                    throw new ValidationException(validationErrors);
            }

            // Now validate using basic rules
            var contractErrors = instance.Validate(new Version(RequestContext.HuxleyDomainToken.GetVersionStringByToken()), operation);
            // The version string from the domain token is parsed with the Version constructor, so
            // a malformed string throws before any rule runs.
            if(contractErrors.Any())
                throw new DataContractValidationException(contractErrors);
        }

        public string SaveOrUpdate(Uri requestUri, string data, bool generateUris, EntityFormat entityFormat, OperationContext operationContext, out bool isNew, out Uri location)
        {
            // The helper is stored on the instance first, so it reflects this request's URI for
            // the rest of the call.
            UrlHelper = BuildUrlHelper(requestUri);

            // Converts the data using the global serializer
            var entity = DeserializeEntity<TEntity>(data, entityFormat);
            // A body that deserializes to null fails with NullBody before any mapping or
            // validation.
            ValidateNonNullEntity(entity);

            // Mapping runs before the UID comparison, so an override can set fields from the route
            // id that are then checked.
            MapEntity(entity, operationContext.Id);

            // 4138: Inconsitency in Error Message given when replacing a record (PUT) with invalid UID between different MIME types
            if (operationContext.Id != null
                    && operationContext.Id != entity.UID)
            {
                // For example, a PUT to a route with id A and a body with UID B fails on field
                // "UID". A request with no route id skips this check.
                var error = Error.CreateError(
                    (int)ValidationErrorCodes.UidMismatch,
                    ValidationErrorCodes.UidMismatch.ToString(),
                    ValidationErrorCodes.UidMismatch.ToMessage("UID"),
                    "UID");

                throw new ValidationException(new[] { new ValidationResult(error) });
            }

            // Validation sees the entity after mapping, with the HTTP method as the operation
            // name.
            ValidateEntity(entity, operationContext.HttpMethod);
            // end-4138

            // Perform the requested operation against the repository
            var postResult = HandleUnexpectedException(() =>
            {
                using (new StopwatchProfiling(RequestLogWriter, $"MutableControllerProxy::SaveOrUpdate({typeof(TEntity).Name}) in {AppDomain.CurrentDomain.FriendlyName}"))
                using (var hostingCompanyFileInstance = CreateCompanyFileInstance())
                {
                    // The IRepository2 path saves by UID and ignores operationContext, while the
                    // IRepository3 path receives it.
                    var result = MutableRepository != null
                        ? MutableRepository.SaveByUid(hostingCompanyFileInstance, entity)
                        : MutableRepository3 != null
                            ? MutableRepository3.Save(hostingCompanyFileInstance, operationContext, entity)
                            : throw new NotSupportedException();


                    // URIs are rewritten while the company file is still open, and the file is
                    // disposed before the result is serialized.
                    if (generateUris) UpdateAllEntityUris(result);
                    return result;
                }
            });

            // Check whether the entity is being inserted
            isNew = postResult.IsNew();

            // Check whether the post result implements IUriEntity, if so, updates its Uri property
            location = postResult.Uri ?? GetEntityUri(postResult);

            // Return data according to the requested entityFormat
            return SerializeEntity(postResult, entityFormat);
        }

        private static void ValidateNonNullEntity(TEntity entity)
        {
            if (entity != null)
                return;

            var error = Error.CreateError(
                (int)ValidationErrorCodes.NullBody,
                ValidationErrorCodes.NullBody.ToString(),
                "A body is required during a PUT or POST operation");

            throw new ValidationException(new[] { new ValidationResult(error) });
        }

        /// <summary>
        /// This is a virtual hook for subclasses; the base version leaves the entity unchanged.
        /// </summary>
        protected virtual void MapEntity(TEntity entity, Guid? id)
        {
        }

        
        /// <summary>
        /// The id string goes to the repository unchanged, with no Guid parsing here.
        /// </summary>
        public void Delete(string id, OperationContext operationContext)
        {
            HandleUnexpectedException(() =>
            {
                using (new StopwatchProfiling(RequestLogWriter, $"MutableControllerProxy::Delete({typeof(TEntity).Name}, {id}) in {AppDomain.CurrentDomain.FriendlyName}"))
                using (var hostingCompanyFileInstance = CreateCompanyFileInstance())
                {
                    if (MutableRepository != null)
                        MutableRepository.Delete(hostingCompanyFileInstance, id);
                    else if (MutableRepository3 != null)
                        MutableRepository3.Delete(hostingCompanyFileInstance, operationContext, id);
                    else
                        throw new NotSupportedException();
                }
                // The true value is discarded. It exists only because HandleUnexpectedException is
                // given a value-returning delegate here.
                return true;
            });
        }
    }
}
