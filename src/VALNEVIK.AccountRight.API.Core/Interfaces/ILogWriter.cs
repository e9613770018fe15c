namespace VALNEVIK.AccountRight.API.Core.Interfaces
{
    /// <summary>
    /// The log writer supplied by the adapter inside a version AppDomain.
    /// </summary>
    public interface ILogWriter
    {
    }
}
