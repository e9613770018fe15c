namespace VALNEVIK.AccountRight.API.Core.Security
{
    /// <summary>
    /// Where a request carries its company file credentials; keys the authentication providers.
    /// </summary>
    public enum AuthenticationMethod
    {
        /// <summary>
        /// The x-myobapi-cftoken header or the Authorization: Basic header.
        /// </summary>
        Basic,

        /// <summary>
        /// The username and password parameters of the query string.
        /// </summary>
        Query
    }
}
