#!/usr/bin/env bash
# Stand-in for a separate Windows computer that GaldaTro runs on. Each NAME gets its own folders under
# $GALDATRO_MACHINES (default /tmp/galdatro-machines/NAME): ProgramData (seen at /usr/share/GaldaTro, Mono's
# CommonApplicationData, through a private mount), Program Files and System32 (the working directory: Mono gives
# those folders as ""), its own Mono registry with a MachineGuid, and its services (sc.exe stand-in). The Windows
# tools GaldaTro runs are the stand-ins of this folder; fwpuclnt is built from fwpuclnt.c.
#   machine.sh NAME ARGS...          runs GaldaTro.exe ARGS on that computer (the build of 001_GaldaTro)
#   machine.sh NAME --trust FILE     makes the hub key in FILE (what --init-hub prints as "endpoint") its TrustAnchor
#   machine.sh NAME -- COMMAND...    runs any command on that computer
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
name=$1; shift
machines=${GALDATRO_MACHINES:-/tmp/galdatro-machines}
base=$machines/$name
exe=${GALDATRO_EXE:-$here/../../001_GaldaTro/bin/Release/net48/GaldaTro.exe}
mkdir -p "$base/ProgramData" "$base/registry" "$base/WireGuard" "$base/WindowsPowerShell/v1.0" "$base/GaldaTro" "$base/Descargas" "$machines/lib"
if [ "${1:-}" = --trust ]; then cp "$2" "$base/trust-anchor.xml"; exit 0; fi
[ "$machines/lib/libfwpuclnt.so" -nt "$here/fwpuclnt.c" ] || gcc -shared -fPIC -O2 -o "$machines/lib/libfwpuclnt.so" "$here/fwpuclnt.c"
ln -sf "$here/wg.exe" "$base/WireGuard/wg.exe"; ln -sf "$here/wireguard.exe" "$base/WireGuard/wireguard.exe"
# Mono finds System32\WindowsPowerShell\v1.0\powershell.exe through the folders, and starts it by its whole name.
ln -sf "$here/powershell.exe" "$base/WindowsPowerShell/v1.0/powershell.exe"
ln -sf "$here/powershell.exe" "$base/"'WindowsPowerShell\v1.0\powershell.exe'
# The download of GaldaTro.exe, and the settings of this computer beside it and beside the installed copy.
cp "$exe" "$base/Descargas/GaldaTro.exe"
{ sed '/<\/appSettings>/,$d' "$exe.config"
  [ -f "$base/trust-anchor.xml" ] && printf '    <add key="TrustAnchor" value="%s" />\n' "$(sed -e 's/&/\&amp;/g; s/</\&lt;/g; s/>/\&gt;/g; s/"/\&quot;/g' "$base/trust-anchor.xml" | tr -d '\n')"
  sed -n '/<\/appSettings>/,$p' "$exe.config"; } > "$base/Descargas/GaldaTro.exe.config"
cp "$base/Descargas/GaldaTro.exe.config" "$base/GaldaTro/GaldaTro.exe.config"
[ "${1:-}" = -- ] && shift || set -- mono "$base/Descargas/GaldaTro.exe" "$@"
export GALDATRO_HOST=$base PATH="$here:$PATH" LD_LIBRARY_PATH="$machines/lib" MONO_IOMAP=all
mkdir -p /usr/share/GaldaTro /etc/mono/registry/LocalMachine
cd "$base"
exec unshare -m bash -c '
  mount --bind "$GALDATRO_HOST/ProgramData" /usr/share/GaldaTro
  mount --bind "$GALDATRO_HOST/registry" /etc/mono/registry/LocalMachine
  [ -d "$GALDATRO_HOST/registry/software/microsoft/cryptography" ] ||
    csharp -e "Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@\"SOFTWARE\Microsoft\Cryptography\").SetValue(\"MachineGuid\", \"$(cat /proc/sys/kernel/random/uuid)\");" > /dev/null
  exec "$@"' machine "$@"
