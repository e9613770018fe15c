namespace VALNEVIK.AccountRight.API.Core.Controllers.Version2
{
    /// <summary>
    /// A mutable proxy whose entities also have a printable document.
    /// </summary>
    public interface IDocumentMutableControllerProxy : IMutableControllerProxy
    {
    }
}
