namespace VALNEVIK.AccountRight.API.Core.Controllers
{
    /// <summary>
    /// The format an entity is serialised to or read from.
    /// </summary>
    public enum EntityFormat
    {
        JSON = 0,
        XML,
        HTML
    }
}
