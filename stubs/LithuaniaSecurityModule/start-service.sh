#!/usr/bin/env bash
# Starts the stand-in for Lithuania's security module (a USB stick on a serial port) on a pseudo-terminal, one stick per
# state file, then runs a command - by default the service, dotnet
# 001_NorleZoFiscalService/bin/Debug/net10.0/NorleZo.FiscalService.dll --console - as root in a private mount namespace
# where the sticks' pseudo-terminals are /dev/ttyS0, /dev/ttyS1, ... and /sys/class/tty shows them as devices, so that
# SerialPort.GetPortNames() offers them to the Lithuanian module (it takes one stick per client). Outside the namespace
# nothing changes (except an empty /dev/ttyS<n> made as the mount point where the machine has none).
# The command runs in the caller's directory (the service reads its appsettings.json there) and takes this script's
# process id; each stick keeps its state in its state file (a restart keeps it), logs to <state-file>.log and ends with
# the command.
# Usage: start-service.sh <state-file> [<state-file>...] [-- command [arguments...]]
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
states=()
while [ $# -gt 0 ] && [ "$1" != "--" ]; do
  states+=("$(realpath -m "$1")")
  shift
done
[ ${#states[@]} -gt 0 ] || { echo "usage: $0 <state-file> [<state-file>...] [-- command [arguments...]]" >&2; exit 2; }
[ $# -eq 0 ] || shift
[ $# -gt 0 ] || set -- dotnet "$here/../../001_NorleZoFiscalService/bin/Debug/net10.0/NorleZo.FiscalService.dll" --console

stick="$here/bin/Debug/net10.0/LithuaniaSecurityModule.dll"
if [ ! -f "$stick" ] || [ -n "$(find "$here" -maxdepth 1 -name '*.cs' -newer "$stick")" ]; then
  dotnet build "$here" -nologo -v q >&2
fi

mounts="mount -t tmpfs none /sys/class/tty"
for i in "${!states[@]}"; do
  pty_file="$(mktemp -u)"
  dotnet "$stick" "${states[$i]}" --pty-file "$pty_file" --watch $$ >>"${states[$i]}.log" 2>&1 &
  for _ in $(seq 300); do
    [ -s "$pty_file" ] && break
    kill -0 $! 2>/dev/null || { echo "the security module stand-in did not start, see ${states[$i]}.log" >&2; exit 1; }
    sleep 0.1
  done
  mounts+="; mkdir -p /sys/class/tty/ttyS$i/device/of_node; [ -e /dev/ttyS$i ] || touch /dev/ttyS$i; mount --bind $(cat "$pty_file") /dev/ttyS$i"
  rm -f "$pty_file"
done

exec unshare -m sh -c "$mounts; exec \"\$@\"" sh "$@"
