#!/usr/bin/env bash
# Starts the SQL Server stand-in: PostgreSQL with the MIS databases freshly loaded, and the TDS
# server (TdsStandIn) in front of it on 127.0.0.1:${TDS_PORT:-14330}. Safe to run again and again.
set -eu
here=$(cd "$(dirname "$0")" && pwd)
port=${TDS_PORT:-14330}
export PGOPTIONS="-c client_min_messages=warning" PGHOST=127.0.0.1 PGPORT=${PGPORT:-5432} PGUSER=postgres PGPASSWORD=${PGPASSWORD:-postgres}

read -r version cluster < <(pg_lsclusters -h | awk '{print $1, $2; exit}')
pg_ctlcluster "$version" "$cluster" start >/dev/null 2>&1 || true
until pg_isready -q -h 127.0.0.1 -p "$PGPORT"; do sleep 1; done
runuser -u postgres -- env -u PGHOST psql -q -p "$PGPORT" -c "ALTER USER postgres PASSWORD '$PGPASSWORD'"

for db in polyclinic_2010 AKTPAK OMS; do
  psql -q -d postgres -c "DROP DATABASE IF EXISTS \"$db\" WITH (FORCE)" -c "CREATE DATABASE \"$db\""
done
psql -q -v ON_ERROR_STOP=1 -d polyclinic_2010 -f "$here/schema.sql"

dotnet build "$here/TdsStandIn" -c Release -o "$here/TdsStandIn/bin/out" -nologo -v q >/dev/null
if [ -f "$here/TdsStandIn/bin/standin.pid" ]; then
  kill "$(cat "$here/TdsStandIn/bin/standin.pid")" 2>/dev/null || true
  sleep 1
fi
nohup dotnet "$here/TdsStandIn/bin/out/TdsStandIn.dll" "$port" > "$here/TdsStandIn/bin/standin.log" 2>&1 &
echo $! > "$here/TdsStandIn/bin/standin.pid"
until (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do sleep 1; done
echo "SQL Server stand-in ready on 127.0.0.1:$port"
