namespace VALNEVIK.AccountRight.API.Core.Utilities.Auditor
{
    /// <summary>
    /// Records the audit trail of the API; the installation's discovery module chooses the strategy.
    /// </summary>
    public interface IAuditor
    {
    }
}
