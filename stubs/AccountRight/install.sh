#!/usr/bin/env bash
# Stand-in for the AccountRight desktop install (the host program, which can't be had here): puts the sample
# company files in a library folder, puts the adapter assembly in the install folder of one AccountRight version,
# and registers both in Mono's registry (HKLM) where the program looks for them.
# Run as root after building the solution. Safe to run again.
#   LIBRARY     library folder          (default /var/lib/accountright/library)
#   INSTALL_DIR install root            (default /opt/accountright; the adapter goes in $INSTALL_DIR/<version>)
#   VERSION     installed version       (default 2019.2, the version of the sample Clearwater Traders)
#   CONFIGURATION build configuration   (default Debug)
set -euo pipefail

here="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
library="${LIBRARY:-/var/lib/accountright/library}"
version="${VERSION:-2019.2}"
install="${INSTALL_DIR:-/opt/accountright}/$version"
adapter="$here/Adapter/bin/${CONFIGURATION:-Debug}/net48/VALNEVIK.AccountRight.API.Adapter.dll"

if [ ! -f "$adapter" ]; then
    echo "install.sh: $adapter not found; build first: dotnet build AccountRightApi.slnx" >&2
    exit 1
fi
if ! command -v csharp >/dev/null; then
    echo "install.sh: csharp not found; install Mono first: apt-get install -y mono-complete" >&2
    exit 1
fi

mkdir -p "$library" "$install"
cp "$here"/Library/*.json "$library"/
cp "$adapter" "$install"/

# HKLM\Software\VALNEVIK\AccountRight Client\<version> (default value): the install folder (LocalAdapterDiscoveryHelper).
# HKLM\SOFTWARE\VALNEVIK\HuxleyServer, LibraryRoot: the library folder (NonAdminRegistrySettingsService, LibraryAccess).
csharp -e "
var client = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@\"Software\\VALNEVIK\\AccountRight Client\\$version\");
client.SetValue(\"\", @\"$install\");
client.Close();
var server = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@\"SOFTWARE\\VALNEVIK\\HuxleyServer\");
server.SetValue(\"LibraryRoot\", @\"$library\");
server.Close();
"

echo "AccountRight $version: adapter in $install; company files in $library"
