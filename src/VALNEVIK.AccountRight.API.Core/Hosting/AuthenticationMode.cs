/*
 * The ways a request can supply authentication; there is only one.
 */
namespace VALNEVIK.AccountRight.API.Core.Hosting
{
    public enum AuthenticationMode
    {
        AuthHeader = 0
    }
}
