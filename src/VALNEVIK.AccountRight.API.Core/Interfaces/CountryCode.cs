namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    /// <summary>
    /// The country (compliance region) of a company file.
    /// </summary>
    public enum CountryCode
    {
        UnknownCountryCode = 0,
        Australia = 1,
        NewZealand = 2,
        GB = 3
    }
}
