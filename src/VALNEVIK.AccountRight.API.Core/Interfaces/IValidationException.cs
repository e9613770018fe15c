using System.Collections.Generic;
using VALNEVIK.AccountRight.API.Core.Domain;

namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    /// <summary>
    /// An exception carrying the validation errors of an entity.
    /// </summary>
    public interface IValidationException
    {
        IEnumerable<IValidationResult> ValidationResults { get; }
    }
}
