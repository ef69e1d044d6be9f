#!/usr/bin/env bash
# Starts the game server stand-in on a free loopback port and the game against it.
# Usage: ./play.sh [SCENE]   (SCENE: Home by default, or server_test, test_load, audio_load, script_load, web_review)
# Commands are read from standard input (see README.md). Save data: $TORSATO_DATA_PATH (default ~/.torsato/data).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build -v q -nologo stubs/GameServer/GameServer.csproj >&2
dotnet build -v q -nologo src/Game.csproj >&2
port=$(python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1",0)); print(s.getsockname()[1])')
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll "$port" > "${TMPDIR:-/tmp}/gameserver.log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for i in $(seq 50); do (echo > /dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.1; done
TORSATO_SERVER="http://127.0.0.1:$port/" dotnet src/bin/Debug/net10.0/Game.dll "$@"
