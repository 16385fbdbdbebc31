#!/usr/bin/env bash
# Starts every stand-in of stubs/ in the background (each start.sh builds its server, starts it and waits for its port),
# then creates the database LormeRa from 002_FacturacionWindows/Database/Esquema.sql when it does not exist yet.
set -euo pipefail
cd "$(dirname "$0")"
bash sqlserver/start.sh
bash soenac/start.sh
bash portal/start.sh
bash update/start.sh
# The print spooler stand-in is a library: the program finds it through LD_LIBRARY_PATH=/tmp/printer-stub-bin.
mkdir -p /tmp/printer-stub-bin && gcc -shared -fPIC -O2 -o /tmp/printer-stub-bin/libwinspool.drv.so printer/winspool.c
pg="${SQLSTUB_PGDATA:-/tmp/sqlserver-stub-pg}"
if [ -z "$(psql -h "$pg" -p "${SQLSTUB_PGPORT:-54329}" -U postgres -Atc "SELECT 1 FROM pg_database WHERE datname='lormera'")" ]; then
  (cd ../002_FacturacionWindows/Database &&
   csharp -r:System.Data.dll -s CrearBase.csx "Data Source=127.0.0.1,${SQLSTUB_PORT:-1433};User ID=sa;Password=CHANGE_ME" LormeRa Esquema.sql)
fi
