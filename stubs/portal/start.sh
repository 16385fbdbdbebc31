#!/bin/bash
# Stand-in for the vendor portal API (not reachable here): builds and starts it in the background on 127.0.0.1, then waits until the port answers.
# Settings: PORTAL_PORT (5082).
set -e
DIR="$(cd "$(dirname "$0")" && pwd)"
PORT="${PORTAL_PORT:-5082}"
dotnet build "$DIR/Portal.csproj" -c Release -o /tmp/portal-stub-bin -v q -nologo >/dev/null
nohup dotnet /tmp/portal-stub-bin/Portal.dll --port "$PORT" >/tmp/portal-stub.log 2>&1 &
echo $! >/tmp/portal-stub.pid
for i in $(seq 1 60); do
  (exec 3<>/dev/tcp/127.0.0.1/$PORT) 2>/dev/null && { echo "portal stub on 127.0.0.1:$PORT"; exit 0; }
  sleep 0.5
done
echo "portal stub did not start; see /tmp/portal-stub.log" >&2; exit 1
