#!/usr/bin/env bash
# Stand-in for SQL Server: starts the machine's PostgreSQL 15 cluster if it is down, creates the
# role and database that DALDENIA_DB points at by default (idempotent), and installs the T-SQL
# built-ins from tsql-builtins.sql.
set -euo pipefail
here="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
db="${DALDENIA_DB_NAME:-daldenia}"
user="${DALDENIA_DB_USER:-daldenia}"
password="${DALDENIA_DB_PASSWORD:-daldenia}"

if ! pg_lsclusters -h | awk '$1 == "15" && $2 == "main" { print $4 }' | grep -q online; then
  # A socket lock left by a postmaster that is gone (its pid may since name another process)
  # keeps the cluster from starting.
  lock=/var/run/postgresql/.s.PGSQL.5432.lock
  if [ -f "$lock" ] && [ "$(ps -p "$(head -n1 "$lock")" -o comm= 2>/dev/null)" != postgres ]; then
    rm -f "$lock" /var/run/postgresql/.s.PGSQL.5432
  fi
  pg_ctlcluster 15 main start
fi
for _ in $(seq 1 30); do pg_isready -q -h localhost && break; sleep 1; done

as_postgres() { if [ "$(id -u)" = 0 ]; then su postgres -c "$*"; else sudo -u postgres sh -c "$*"; fi; }
as_postgres "psql -v ON_ERROR_STOP=1 -q -d postgres" <<SQL
DO \$\$ BEGIN
  IF NOT EXISTS (SELECT 1 FROM pg_roles WHERE rolname = '$user') THEN
    CREATE ROLE $user LOGIN PASSWORD '$password' CREATEDB;
  END IF;
END \$\$;
SQL
if ! as_postgres "psql -tAq -d postgres -c \"SELECT 1 FROM pg_database WHERE datname = '$db'\"" | grep -q 1; then
  as_postgres "createdb -O $user $db"
fi
PGPASSWORD="$password" psql -v ON_ERROR_STOP=1 -q -h localhost -U "$user" -d "$db" -f "$here/tsql-builtins.sql"
