#!/usr/bin/env bash
# Builds the SDK, the SQL Server stand-in and the tests, starts the stand-in on a free port of
# 127.0.0.1, runs the tests under Mono, and stops the stand-in it started.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build stubs/SqlServer/SqlServer.csproj -c Release -nologo -v q
dotnet build tests/Scheduling.SDK.Tests/Scheduling.SDK.Tests.csproj -c Release -nologo -v q
port=$(python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
data=$(mktemp -d)
dotnet stubs/SqlServer/bin/Release/net10.0/SqlServer.dll "$port" "$data" > "$data/server.log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null || true; rm -rf "$data"' EXIT
for _ in $(seq 1 100); do grep -q listening "$data/server.log" && break; sleep 0.1; done
export SQL_STANDIN_PORT=$port MONO_IOMAP=all
status=0
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: *//')
mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    tests/Scheduling.SDK.Tests/bin/Release/net48/Scheduling.SDK.Tests.dll -noshadow -xml "$data/results.xml" || status=$?
python3 - "$data/results.xml" <<'PY'
import sys, xml.etree.ElementTree as ET
a = ET.parse(sys.argv[1]).getroot().find("assembly")
print("tests: %s passed, %s failed, %s skipped" % (a.get("passed"), int(a.get("failed")) + int(a.get("errors", "0")), a.get("skipped")))
PY
exit $status
