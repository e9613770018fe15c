/*
 * Enumerates product levels with fixed values 0 to 3, Basics through GeneralLedgerLocalization.
 */
namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    public enum ProductLevelType
    {
        Basics = 0,
        Plus = 1,
        PayrollLocalization = 2,
        GeneralLedgerLocalization = 3
    }
}
