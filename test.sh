#!/usr/bin/env bash
# Builds and runs every test. Starts Xvfb with openbox where no DISPLAY is set, and the web
# services stand-in (stubs/web) as the HTTP proxy the program reaches.
set -e
cd "$(dirname "$0")"
if [ -z "$DISPLAY" ]; then
  # Xvfb picks a free display and writes its number once it is ready.
  number=$(mktemp)
  Xvfb -displayfd 3 -screen 0 800x600x24 3> "$number" > /dev/null 2>&1 &
  xvfb=$!
  until [ -s "$number" ]; do kill -0 $xvfb || exit 1; sleep 0.1; done
  export DISPLAY=:$(cat "$number")
  rm -f "$number"
  openbox > /dev/null 2>&1 &
  wm=$!
fi
port=${STUB_PORT:-8089}
STUB_PORT=$port python3 stubs/web/server.py 2> /dev/null &
stub=$!
trap 'kill $stub ${wm:-} ${xvfb:-} 2> /dev/null' EXIT
export DOTNET_CLI_UI_LANGUAGE=en
# Restore and build before the proxy is set: only the program under test goes through the stand-in.
dotnet build tests/MapViewer.Tests.csproj
export http_proxy=http://127.0.0.1:$port MONO_IOMAP=all LANG=ko_KR.EUC-KR
dotnet test tests/MapViewer.Tests.csproj --no-build "$@"
