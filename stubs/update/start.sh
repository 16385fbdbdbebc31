#!/bin/bash
# Stand-in for the update server (not reachable here): builds and starts it in the background on 127.0.0.1, then waits until the port answers.
# Settings: UPDATE_PORT (5083), UPDATE_RELEASE + UPDATE_VERSION (a release to offer, optional).
set -e
DIR="$(cd "$(dirname "$0")" && pwd)"
PORT="${UPDATE_PORT:-5083}"
dotnet build "$DIR/Update.csproj" -c Release -o /tmp/update-stub-bin -v q -nologo >/dev/null
nohup dotnet /tmp/update-stub-bin/Update.dll --port "$PORT" ${UPDATE_RELEASE:+--version "$UPDATE_VERSION" --archivo "$UPDATE_RELEASE"} >/tmp/update-stub.log 2>&1 &
echo $! >/tmp/update-stub.pid
for i in $(seq 1 60); do
  (exec 3<>/dev/tcp/127.0.0.1/$PORT) 2>/dev/null && { echo "update stub on 127.0.0.1:$PORT"; exit 0; }
  sleep 0.5
done
echo "update stub did not start; see /tmp/update-stub.log" >&2; exit 1
