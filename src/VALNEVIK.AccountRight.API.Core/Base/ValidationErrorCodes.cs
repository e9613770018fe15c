/*
 * Validation codes grouped by tens, each with a MessageAttribute text;
 * ValidationCodeExtension.ToMessage formats that text with a member name, and ValidationResult
 * stores the code's number as ErrorCode and its name as Name.
 */
namespace VALNEVIK.AccountRight.API.Core.Base
{
    /// <summary>
    /// Renaming or renumbering a member changes the Name and ErrorCode carried by errors built from
    /// it.
    /// </summary>
    public enum ValidationErrorCodes
    {
        // The request and its body

        [Message("The request could not be processed")]
        UnrecognisedError = 1,

        /// <summary>
        /// Texts without {0} ignore the member name that ToMessage is given.
        /// </summary>
        [Message("The request body is not in the format given by its Content-Type")]
        InvalidFormat = 2,

        [Message("The request body is not valid JSON for this resource")]
        Json = 3,

        [Message("A body is required during a PUT or POST operation")]
        NullBody = 4,

        /// <summary>
        /// Same text as NullBody; only the Exception severity here, read through GetSeverity, tells
        /// the two apart.
        /// </summary>
        [Message("A body is required during a PUT or POST operation", Severity = Severity.Exception)]
        RequestBodyRequired = 5,

        [Message("The request body holds nothing to process")]
        NoChangeDetected = 6,

        // Identifiers and values

        [Message("The identifier is not a valid GUID")]
        InvalidIdentifier = 10,

        /// <summary>
        /// Both {0} take the same argument: ToMessage("UID") gives "The UID in the request body
        /// does not match the UID in the request URI".
        /// </summary>
        [Message("The {0} in the request body does not match the {0} in the request URI")]
        UidMismatch = 11,

        /// <summary>
        /// ValidationResult passes its additionalDetails as the argument, so that text names the
        /// property.
        /// </summary>
        [Message("The value of {0} is not valid")]
        InvalidPropertyValue = 12,

        // Company files

        [Message("The company file id is not a valid GUID", Severity = Severity.Expected)]
        InvalidCompanyFileId = 20,

        [Message("This resource belongs to a company file: put the company file id in the URI, after the home name")]
        CompanyFileIdInvalid = 21,

        [Message("The company file version is no longer supported, please upgrade the company file to be compatible with this API installation")]
        CompanyFileVersionNoLongerSupported = 22,

        // Authentication

        [Message("The company file credentials are missing or sent with an unsupported scheme. Send them either in the x-myobapi-cftoken header, "
            + "or in the Authorization header with the Basic scheme ('Authorization: Basic <credentials>'), where the credentials are "
            + "the base64 encoding of 'username:password' of a user of the company file.", Severity = Severity.Normal)]
        InvalidCompanyFileTokenOrAuthorizationHeaderScheme = 30,

        // The AccountRight engine

        [Message("The AccountRight engine could not carry out the operation")]
        HuxleyInvalidInternalOperation = 40,

        [Message("An Update operation requires the latest RowVersion for each of the existing entities being modified.")]
        HuxleyDataChangedConflict = 41
    }
}
