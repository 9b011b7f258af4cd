#!/usr/bin/env bash
# Builds and runs every test. Starts Xvfb with openbox where no DISPLAY is set, and the web
# services stand-in (stubs/web) as the HTTP proxy the program reaches.
set -e
cd "$(dirname "$0")"
if [ -z "$DISPLAY" ]; then
  export DISPLAY=:${TEST_DISPLAY:-97}
  Xvfb "$DISPLAY" -screen 0 800x600x24 > /dev/null 2>&1 &
  xvfb=$!
  sleep 1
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
