namespace VALNEVIK.AccountRight.API.Core.Hosting
{
    /// <summary>
    /// How the callers of the API present their credentials.
    /// </summary>
    public enum AuthenticationMode
    {
        /// <summary>
        /// Credentials come with each request (Authorization or x-myobapi-cftoken header, or the query string)
        /// and are checked by the authentication message handler.
        /// </summary>
        AuthHeader = 0
    }
}
