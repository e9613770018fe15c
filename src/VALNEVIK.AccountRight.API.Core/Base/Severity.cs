/*
 * MessageAttribute and Error.CreateError both default to Error, value 2.
 */
namespace VALNEVIK.AccountRight.API.Core.Base
{
    public enum Severity
    {
        Normal = 0,
        Expected = 1,
        Error = 2,
        Exception = 3
    }
}
