#!/usr/bin/env bash
# Builds the SQL Server stand-in and the example, starts the stand-in on a free port of
# 127.0.0.1 with a temporary data folder, runs the example under Mono and stops the stand-in.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build examples/Example/Example.csproj -c Release -nologo -v q
source stubs/SqlServer/start.sh
MONO_IOMAP=all mono examples/Example/bin/Release/net48/Example.exe "127.0.0.1,$port"
