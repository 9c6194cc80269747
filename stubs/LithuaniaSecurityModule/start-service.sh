#!/usr/bin/env bash
# Starts the stand-in for Lithuania's security module (a USB stick on a serial port) on a pseudo-terminal, then runs a
# command - by default the service, dotnet 001_NorleZoFiscalService/bin/Debug/net10.0/NorleZo.FiscalService.dll
# --console - as root in a private mount namespace where that pseudo-terminal is /dev/ttyS0 and /sys/class/tty shows
# ttyS0 as a device, so that SerialPort.GetPortNames() offers it to the Lithuanian module. Outside the namespace nothing
# changes (except an empty /dev/ttyS0 made as the mount point where the machine has none).
# The command runs in the caller's directory (the service reads its appsettings.json there) and takes this script's
# process id; the stick keeps its state in <state-file> (a restart keeps it), logs to <state-file>.log and ends with
# the command.
# Usage: start-service.sh <state-file> [-- command [arguments...]]
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
[ $# -ge 1 ] || { echo "usage: $0 <state-file> [-- command [arguments...]]" >&2; exit 2; }
state="$(realpath -m "$1")"
shift
[ "${1:-}" != "--" ] || shift
[ $# -gt 0 ] || set -- dotnet "$here/../../001_NorleZoFiscalService/bin/Debug/net10.0/NorleZo.FiscalService.dll" --console

stick="$here/bin/Debug/net10.0/LithuaniaSecurityModule.dll"
if [ ! -f "$stick" ] || [ -n "$(find "$here" -maxdepth 1 -name '*.cs' -newer "$stick")" ]; then
  dotnet build "$here" -nologo -v q >&2
fi

pty_file="$(mktemp -u)"
dotnet "$stick" "$state" --pty-file "$pty_file" --watch $$ >>"$state.log" 2>&1 &
for _ in $(seq 300); do
  [ -s "$pty_file" ] && break
  kill -0 $! 2>/dev/null || { echo "the security module stand-in did not start, see $state.log" >&2; exit 1; }
  sleep 0.1
done
pty="$(cat "$pty_file")"
rm -f "$pty_file"

exec unshare -m sh -c '
  mount -t tmpfs none /sys/class/tty
  mkdir -p /sys/class/tty/ttyS0/device/of_node
  [ -e /dev/ttyS0 ] || touch /dev/ttyS0
  mount --bind "$0" /dev/ttyS0
  exec "$@"' "$pty" "$@"
