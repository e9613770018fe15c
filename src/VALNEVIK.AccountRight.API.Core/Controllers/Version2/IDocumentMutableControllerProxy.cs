/*
 * Extends IMutableControllerProxy without adding any members, giving Version2 document proxies
 * their own type.
 */
namespace VALNEVIK.AccountRight.API.Core.Controllers.Version2
{
    public interface IDocumentMutableControllerProxy : IMutableControllerProxy
    {
    }
}
