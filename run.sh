#!/usr/bin/env bash
# Starts the program: builds it, starts the web services stand-in (stubs/web) as its HTTP proxy,
# runs the program under Mono and stops the stand-in when the program exits.
set -e
cd "$(dirname "$0")"
dotnet build src/MapViewer.csproj -v q --nologo > /dev/null
port=${STUB_PORT:-8089}
STUB_PORT=$port python3 stubs/web/server.py 2> /dev/null &
stub=$!
trap 'kill $stub' EXIT
cd src/bin/Debug/net48
http_proxy=http://127.0.0.1:$port MONO_IOMAP=all LANG=ko_KR.EUC-KR mono MapViewer.exe
