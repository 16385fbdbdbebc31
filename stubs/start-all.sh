#!/usr/bin/env bash
# Starts every stand-in of stubs/ in the background (each start.sh builds its server, starts it and waits for its port),
# then creates the database LormeRa from 002_FacturacionWindows/Database/Esquema.sql when it does not exist yet.
set -euo pipefail
cd "$(dirname "$0")"
bash sqlserver/start.sh
bash soenac/start.sh
bash portal/start.sh
bash update/start.sh
