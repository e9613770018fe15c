namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    /// <summary>
    /// The product level a resource requires. <see cref="Basics"/> marks a resource available at every level.
    /// </summary>
    public enum ProductLevelType
    {
        Basics = 0,
        Plus = 1,
        PayrollLocalization = 2,
        GeneralLedgerLocalization = 3
    }
}
