#!/usr/bin/env bash
# Builds EltaNia into out/, lays the stand-ins of stubs/ out there, starts the stand-in version server
# and Bradatro.exe, and runs the updater under Xvfb as a process named EltaNia; ends them all with it.
set -euo pipefail
cd "$(dirname "$0")"
out=$PWD/out
rm -rf "$out"
dotnet build src/EltaNia.csproj -o "$out"
cp stubs/EltaNia.exe.config "$out/"
gcc -o "$out/Bradatro.exe" stubs/Bradatro.c
cp "$(readlink -f "$(command -v mono)")" "$out/EltaNia"
mkdir -p "$out/server" ~/.mono/registry/CurrentUser/software/microsoft/windows/currentversion/run
cp stubs/server/version.php "$out/server/"
(cd stubs/package && python3 -m zipfile -c "$out/server/Bradatro.zip" *)

python3 -m http.server 8766 --bind 127.0.0.1 --directory "$out/server" &
"$out/Bradatro.exe" &
cd "$out"
MONO_IOMAP=all xvfb-run -a ./EltaNia EltaNia.exe &
updater=$!
# xvfb-run leaves Xvfb and the updater behind when killed, and the updater restarts Bradatro.exe itself.
trap 'set +e; kill $(pgrep -P $updater) $(jobs -p) 2>/dev/null; pkill -f "^$out/Bradatro.exe"; wait' EXIT
trap 'exit 143' TERM INT
wait $updater
