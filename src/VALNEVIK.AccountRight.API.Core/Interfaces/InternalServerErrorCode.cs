/*
 * Server-side failure codes, numbered from 1 upward.
 */
namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    public enum InternalServerErrorCode
    {
        CompanyFileCorrupted = 1,
        CompanyFileLocked = 2,
        UnexpectedXmlError = 3,
        CommunicationError = 4
    }
}
