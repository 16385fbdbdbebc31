#!/bin/bash
# Stand-in for SQL Server: starts a private PostgreSQL cluster and the TDS server (stubs/sqlserver) in the background,
# then waits until the TDS port answers.
# Settings: SQLSTUB_PORT (1433), SQLSTUB_PGDATA (/tmp/sqlserver-stub-pg), SQLSTUB_PGPORT (54329).
set -e
DIR="$(cd "$(dirname "$0")" && pwd)"
PORT="${SQLSTUB_PORT:-1433}"
PGDATA_DIR="${SQLSTUB_PGDATA:-/tmp/sqlserver-stub-pg}"
PGPORT_N="${SQLSTUB_PGPORT:-54329}"
if ! ls -d /usr/lib/postgresql/*/bin >/dev/null 2>&1; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql >/dev/null
fi
PGBIN="$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -1)"
RUN=""; [ "$(id -u)" = 0 ] && RUN="runuser -u postgres --"
if [ ! -s "$PGDATA_DIR/PG_VERSION" ]; then
  mkdir -p "$PGDATA_DIR"; [ -n "$RUN" ] && chown postgres "$PGDATA_DIR"
  $RUN "$PGBIN/initdb" -D "$PGDATA_DIR" -U postgres -A trust -E UTF8 >/dev/null
fi
if ! $RUN "$PGBIN/pg_ctl" -D "$PGDATA_DIR" status >/dev/null 2>&1; then
  $RUN "$PGBIN/pg_ctl" -D "$PGDATA_DIR" -l "$PGDATA_DIR/log.txt" -w \
    -o "-p $PGPORT_N -k $PGDATA_DIR -c listen_addresses=''" start >/dev/null
fi
dotnet build "$DIR/sqlserver.csproj" -c Release -o /tmp/sqlserver-stub-bin -v q -nologo >/dev/null
SQLSTUB_PG="Host=$PGDATA_DIR;Port=$PGPORT_N;Username=postgres" SQLSTUB_PORT="$PORT" \
  nohup dotnet /tmp/sqlserver-stub-bin/sqlserver-stub.dll >/tmp/sqlserver-stub.log 2>&1 &
echo $! >/tmp/sqlserver-stub.pid
for i in $(seq 1 60); do
  (exec 3<>/dev/tcp/127.0.0.1/$PORT) 2>/dev/null && { echo "sqlserver stub on 127.0.0.1:$PORT"; exit 0; }
  sleep 0.5
done
echo "sqlserver stub did not start; see /tmp/sqlserver-stub.log" >&2; exit 1
