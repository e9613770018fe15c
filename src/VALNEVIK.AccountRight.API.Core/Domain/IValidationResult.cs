/*
 * Exposes, read-only, the Error that one validation result carries.
 */
using VALNEVIK.AccountRight.API.Core.Base;

namespace VALNEVIK.AccountRight.API.Core.Domain
{
    public interface IValidationResult
    {
        Error Error { get; }
    }
}
