namespace VALNEVIK.AccountRight.API.Core.Utilities.Auditor
{
    /// <summary>
    /// The auditor of installations that keep no audit trail: it records nothing.
    /// </summary>
    public class NullAuditorStrategy : IAuditor
    {
    }
}
