namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    /// <summary>
    /// Marks the controllers that read and write entities.
    /// </summary>
    public interface IMutableBaseController
    {
    }
}
