namespace VALNEVIK.AccountRight.API.Core.Base
{
    /// <summary>
    /// How serious an <see cref="Error"/> is.
    /// </summary>
    public enum Severity
    {
        /// <summary>Information for the caller, the request itself is not wrong.</summary>
        Normal = 0,

        /// <summary>A foreseen refusal, e.g. a malformed identifier in the route.</summary>
        Expected = 1,

        /// <summary>The request is invalid and was not processed.</summary>
        Error = 2,

        /// <summary>The request could not be processed at all.</summary>
        Exception = 3
    }
}
