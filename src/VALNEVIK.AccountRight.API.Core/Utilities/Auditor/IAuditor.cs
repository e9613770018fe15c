/*
 * Member-less auditor interface; implementers need supply nothing.
 */
namespace VALNEVIK.AccountRight.API.Core.Utilities.Auditor
{
    public interface IAuditor
    {
    }
}
