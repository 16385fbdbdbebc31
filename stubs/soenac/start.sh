#!/bin/bash
# Stand-in for the SOENAC e-invoicing API (not reachable here): builds and starts it in the background on 127.0.0.1, then waits until the port answers.
# Settings: SOENAC_PORT (5081), SOENAC_TOKEN (soenac-pruebas, must be ParametrosSistema.TokenSoenac), SOENAC_NIT (900123456).
set -e
DIR="$(cd "$(dirname "$0")" && pwd)"
PORT="${SOENAC_PORT:-5081}"
dotnet build "$DIR/Soenac.csproj" -c Release -o /tmp/soenac-stub-bin -v q -nologo >/dev/null
nohup dotnet /tmp/soenac-stub-bin/Soenac.dll --port "$PORT" --token "${SOENAC_TOKEN:-soenac-pruebas}" --nit "${SOENAC_NIT:-900123456}" >/tmp/soenac-stub.log 2>&1 &
echo $! >/tmp/soenac-stub.pid
for i in $(seq 1 60); do
  (exec 3<>/dev/tcp/127.0.0.1/$PORT) 2>/dev/null && { echo "soenac stub on 127.0.0.1:$PORT"; exit 0; }
  sleep 0.5
done
echo "soenac stub did not start; see /tmp/soenac-stub.log" >&2; exit 1
