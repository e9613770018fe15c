namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    /// <summary>
    /// Why an <see cref="InternalServerErrorException"/> was thrown.
    /// </summary>
    public enum InternalServerErrorCode
    {
        CompanyFileCorrupted = 1,
        CompanyFileLocked = 2,
        UnexpectedXmlError = 3,
        CommunicationError = 4
    }
}
