#!/usr/bin/env bash
# Builds the SDK, the SQL Server stand-in and the tests, starts the stand-in on a free port of
# 127.0.0.1, runs the tests under Mono, and stops the stand-in it started.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build tests/Scheduling.SDK.Tests/Scheduling.SDK.Tests.csproj -c Release -nologo -v q
source stubs/SqlServer/start.sh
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
