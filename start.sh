#!/usr/bin/env bash
# Starts the game: the licence server stand-in in the background, then the start program, which reads the
# player's commands on standard input. Settings: ACTIVATION_PORT, PLAYERPREFS_FILE, SYSTEM_LANGUAGE.
set -eu
cd "$(dirname "$0")"
port="${ACTIVATION_PORT:-5080}"
dotnet build -v q -nologo stubs/ActivationServer/ActivationServer.csproj >/dev/null
dotnet build -v q -nologo example/Example.csproj >/dev/null
dotnet run --no-build --project stubs/ActivationServer -- --port "$port" >/dev/null &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for i in $(seq 50); do (echo > "/dev/tcp/127.0.0.1/$port") 2>/dev/null && break; sleep 0.1; done
HTTP_PROXY="http://127.0.0.1:$port" dotnet run --no-build --project example
