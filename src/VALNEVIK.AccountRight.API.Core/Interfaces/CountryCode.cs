/*
 * Country codes with explicit values; 0 means the country is not known.
 */
namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    public enum CountryCode
    {
        UnknownCountryCode = 0,
        Australia = 1,
        NewZealand = 2,
        GB = 3
    }
}
