using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace VALNEVIK.AccountRight.API.Core.Domain.Validation
{
    public static class DataContractValidationExtensions
    {
        private const string VersionKey = "Version";
        private const string OperationKey = "Operation";

        /// <summary>
        /// Checks the data annotations of the instance's properties. The version and the operation are handed to
        /// the validation attributes through the items of the validation context.
        /// </summary>
        /// <returns>The failed validations; empty when the instance is valid.</returns>
        public static IList<ValidationResult> Validate<T>(this T instance, Version version, string operation)
        {
            var results = new List<ValidationResult>();

            if (instance == null)
            {
                results.Add(new ValidationResult(typeof(Base.ValidationErrorCodes).FullName + "." + Base.ValidationErrorCodes.NullBody));
                return results;
            }

            var items = new Dictionary<object, object>
            {
                { VersionKey, version },
                { OperationKey, operation }
            };

            Validator.TryValidateObject(instance, new ValidationContext(instance, null, items), results, true);

            return results;
        }
    }
}
