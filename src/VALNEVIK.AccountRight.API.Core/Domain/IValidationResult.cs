using VALNEVIK.AccountRight.API.Core.Base;

namespace VALNEVIK.AccountRight.API.Core.Domain
{
    /// <summary>
    /// One failed validation, described by its <see cref="Error"/>.
    /// </summary>
    public interface IValidationResult
    {
        Error Error { get; }
    }
}
