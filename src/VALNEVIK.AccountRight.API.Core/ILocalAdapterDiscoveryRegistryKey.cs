namespace VALNEVIK.AccountRight.API.Core
{
    /// <summary>
    /// An opened registry key of an AccountRight installation.
    /// </summary>
    public interface ILocalAdapterDiscoveryRegistryKey
    {
        string InstallLocation { get; }

        string GetValue(string keyName = null);
    }
}
