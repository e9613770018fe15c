/*
 * Where request credentials come from: a basic header or the query.
 */
namespace VALNEVIK.AccountRight.API.Core.Security
{
    public enum AuthenticationMethod
    {
        Basic,
        Query
    }
}
