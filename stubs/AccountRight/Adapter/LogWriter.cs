// Stand-in for AccountRight's adapter assembly (VALNEVIK.AccountRight.API.Adapter.dll), which ships with an AccountRight install and can't be had here.
using VALNEVIK.AccountRight.API.Core.Interfaces;

namespace VALNEVIK.AccountRight.API.Adapter
{
    /// <summary>
    /// The log writer of the version AppDomain. The program asks nothing of it.
    /// </summary>
    public class LogWriter : ILogWriter
    {
    }
}
