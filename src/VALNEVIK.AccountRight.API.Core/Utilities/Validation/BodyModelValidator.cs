using System.Collections.Generic;
using System.Linq;
using System.Web.Http.Metadata;
using System.Web.Http.Validation;
using VALNEVIK.AccountRight.API.Core.Base;

namespace VALNEVIK.AccountRight.API.Core.Utilities.Validation
{
    /// <summary>
    /// Validates request bodies as Web API does, and keeps a <see cref="ValidationResultException"/> thrown by
    /// a validator as the model error of the field, so that its error code reaches the client.
    /// </summary>
    public class BodyModelValidator : DefaultBodyModelValidator
    {
        protected override bool ShallowValidate(ModelMetadata metadata, BodyModelValidatorContext validationContext, object container, IEnumerable<ModelValidator> validators)
        {
            try
            {
                return base.ShallowValidate(metadata, validationContext, container, validators);
            }
            catch (ValidationResultException ex)
            {
                var modelKey = validationContext.KeyBuilders.Reverse().Aggregate(validationContext.RootPrefix, (prefix, builder) => builder.AppendTo(prefix));
                validationContext.ModelState.AddModelError(modelKey, ex);
                return false;
            }
        }
    }
}
