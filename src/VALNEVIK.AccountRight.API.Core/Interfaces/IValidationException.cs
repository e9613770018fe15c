/*
 * Lets an exception expose the validation results behind it, each carrying an Error.
 */
using System.Collections.Generic;
using VALNEVIK.AccountRight.API.Core.Domain;

namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    public interface IValidationException
    {
        IEnumerable<IValidationResult> ValidationResults { get; }
    }
}
