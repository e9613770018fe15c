/*
 * Adds no members; NLog's Logger supplies everything, including whatever INLogWrapper requires.
 */
using NLog;

namespace VALNEVIK.AccountRight.API.Core.Utilities
{
    public class NLogWrapper : Logger, INLogWrapper
    {
    }
}
