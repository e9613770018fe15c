namespace VALNEVIK.AccountRight.API.Core.Base
{
    /// <summary>
    /// Constants shared by the API.
    /// </summary>
    public static class APIConstants
    {
        /// <summary>
        /// The version sent in the x-valnevik-webapiexception header of error responses.
        /// </summary>
        public const string CurrentAPIVersion = "V1.0";
    }
}
