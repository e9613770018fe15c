namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    /// <summary>
    /// Marks the controllers that read entities.
    /// </summary>
    public interface IReadableBaseController
    {
    }
}
