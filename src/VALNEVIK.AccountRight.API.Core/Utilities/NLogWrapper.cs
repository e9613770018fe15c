using NLog;

namespace VALNEVIK.AccountRight.API.Core.Utilities
{
    /// <summary>
    /// The NLog logger of the service, created by LogManager.GetLogger(name, typeof(NLogWrapper)).
    /// Info, Warn, Error and LogException are those of <see cref="Logger"/>.
    /// </summary>
    public class NLogWrapper : Logger, INLogWrapper
    {
    }
}
