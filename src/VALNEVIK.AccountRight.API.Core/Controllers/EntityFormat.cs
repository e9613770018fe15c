/*
 * JSON is 0, so it is the enum's default value.
 */
namespace VALNEVIK.AccountRight.API.Core.Controllers
{
    public enum EntityFormat
    {
        JSON = 0,
        XML,
        HTML
    }
}
