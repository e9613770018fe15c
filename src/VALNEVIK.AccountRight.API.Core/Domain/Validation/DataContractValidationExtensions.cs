using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace VALNEVIK.AccountRight.API.Core.Domain.Validation
{
    public static class DataContractValidationExtensions
    {
        /// <summary>
        /// Checks the data annotations of the instance's properties.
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

            Validator.TryValidateObject(instance, new ValidationContext(instance), results, true);

            return results;
        }
    }
}
