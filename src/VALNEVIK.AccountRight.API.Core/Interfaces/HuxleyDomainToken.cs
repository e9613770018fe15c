/*
 * Product version tokens. Their values are implicit, so inserting a member shifts the number of
 * every member after it.
 */
namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    public enum HuxleyDomainToken
    {
        V1API = 0,
        V2019_1,
        V2019_2,
        V2020_1,
        V2020_2,
        V2021_1,
        V2021_2,
        V2022_1,
        V2022_2,
        V2023_1,
        V2023_2,
        V2024_1,
        V2024_2
    }
}
