#!/usr/bin/env bash
# Builds the SQL Server stand-in and the example, starts the stand-in on a free port of
# 127.0.0.1 with a temporary data folder, runs the example under Mono and stops the stand-in.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build stubs/SqlServer/SqlServer.csproj -c Release -nologo -v q
dotnet build examples/Example/Example.csproj -c Release -nologo -v q
port=$(python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
data=$(mktemp -d)
dotnet stubs/SqlServer/bin/Release/net10.0/SqlServer.dll "$port" "$data" > "$data/server.log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null || true; rm -rf "$data"' EXIT
for _ in $(seq 1 100); do grep -q listening "$data/server.log" && break; sleep 0.1; done
MONO_IOMAP=all mono examples/Example/bin/Release/net48/Example.exe "127.0.0.1,$port"
