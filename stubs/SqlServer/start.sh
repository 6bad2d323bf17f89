# Sourced by run-tests.sh and examples/run-example.sh from the project root: builds the SQL Server
# stand-in, starts it on a free port of 127.0.0.1 with a temporary data folder ($port, $data),
# and stops it (by its PID) when the calling script exits.
dotnet build stubs/SqlServer/SqlServer.csproj -c Release -nologo -v q
port=$(python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
data=$(mktemp -d)
dotnet stubs/SqlServer/bin/Release/net10.0/SqlServer.dll "$port" "$data" > "$data/server.log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null || true; rm -rf "$data"' EXIT
for _ in $(seq 1 100); do grep -q listening "$data/server.log" && break; sleep 0.1; done
