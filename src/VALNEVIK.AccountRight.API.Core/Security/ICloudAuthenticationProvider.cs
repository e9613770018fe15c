namespace VALNEVIK.AccountRight.API.Core.Security
{
    /// <summary>
    /// An authentication provider for cloud calls, which may also address no company file.
    /// </summary>
    public interface ICloudAuthenticationProvider : IAuthenticationProvider
    {
    }
}
