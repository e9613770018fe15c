using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace VALNEVIK.AccountRight.API.Tests
{
    /// <summary>
    /// What the AccountRight stand-in's install.sh does, in a registry and a library of this test run's own
    /// (Mono keeps HKLM in the folder named by MONO_REGISTRY_PATH): the sample company files in a library, and the
    /// adapter's build output registered as the install of version 2019.2.
    /// </summary>
    public class AccountRightInstall
    {
        public const string ClearwaterTraders = "6f1c2a3e-5b7d-4e21-9a4c-1d2e3f405162";
        public const string HarbourBakery = "a8d4b9c0-27e3-4f6a-b1d5-93c7e2f80a14";

        public AccountRightInstall()
        {
            // BaseDirectory usually ends with a separator, so it is trimmed before Parent and Name
            // are taken from the output folder.
            var testOutput = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            // For an output folder of <repo>/tests/bin/Debug/net48, this gives Debug, and four
            // Parent steps give <repo>.
            var configuration = testOutput.Parent.Name;
            var repository = testOutput.Parent.Parent.Parent.Parent.FullName;
            var standIn = Path.Combine(repository, "stubs", "AccountRight");
            // Each fixture gets its own GUID-named folder, so runs never share a library or a
            // registry.
            var root = Path.Combine(Path.GetTempPath(), "accountright-tests-" + Guid.NewGuid().ToString("N"));

            LibraryFolder = Path.Combine(root, "library");
            Directory.CreateDirectory(LibraryFolder);
            foreach (var companyFile in Directory.GetFiles(Path.Combine(standIn, "Library"), "*.json"))
            {
                File.Copy(companyFile, Path.Combine(LibraryFolder, Path.GetFileName(companyFile)));
            }

            // This is set ahead of the Registry calls below so that they write under this run's
            // folder.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(root, "registry"));
            using (var client = Registry.LocalMachine.CreateSubKey(@"Software\VALNEVIK\AccountRight Client\2019.2"))
            {
                // The default value names the adapter build of the same configuration, so a
                // Release test run loads the Release adapter.
                client.SetValue(string.Empty, Path.Combine(standIn, "Adapter", "bin", configuration, "net48"));
            }
            using (var server = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\VALNEVIK\HuxleyServer"))
            {
                // The value name must match LibraryAccess.LibraryRootValueName, or the program
                // finds no library.
                server.SetValue("LibraryRoot", LibraryFolder);
            }
        }

        public string LibraryFolder { get; private set; }
    }

    /// <summary>
    /// The name must match the [Collection] attribute of the test classes. xUnit builds one
    /// AccountRightInstall for the whole collection and runs its tests one at a time.
    /// </summary>
    [CollectionDefinition("AccountRight install")]
    public class AccountRightInstallCollection : ICollectionFixture<AccountRightInstall>
    {
    }
}
