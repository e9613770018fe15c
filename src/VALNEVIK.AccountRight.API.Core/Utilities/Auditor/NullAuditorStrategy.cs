/*
 * Implements the member-less IAuditor with an empty class body.
 */
namespace VALNEVIK.AccountRight.API.Core.Utilities.Auditor
{
    public class NullAuditorStrategy : IAuditor
    {
    }
}
