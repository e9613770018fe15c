/*
 * Extends IAuthenticationProvider without adding members, giving a distinct type for the same
 * checks.
 */
namespace VALNEVIK.AccountRight.API.Core.Security
{
    public interface ICloudAuthenticationProvider : IAuthenticationProvider
    {
    }
}
