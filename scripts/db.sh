#!/usr/bin/env bash
# Brings up PostgreSQL on 127.0.0.1:5432 (installing it when missing), with user postgres and
# password postgres, and creates each database named in the arguments from the schema file
# when it does not exist yet.
set -euo pipefail
schema="$(cd "$(dirname "$0")/.." && pwd)/src/Procesos_app/Database/schema.sql"
if ! command -v pg_lsclusters >/dev/null || [ -z "$(pg_lsclusters -h)" ]; then
    apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql >/dev/null
fi
read -r ver cluster _ < <(pg_lsclusters -h | head -1)
pg_ctlcluster "$ver" "$cluster" start 2>/dev/null || true
until pg_isready -q -h 127.0.0.1; do sleep 1; done
sql() { su postgres -c "psql -v ON_ERROR_STOP=1 -qtA $*"; }
sql "-c \"ALTER USER postgres PASSWORD 'postgres'\"" >/dev/null
for db in "$@"; do
    if [ -z "$(sql "-c \"SELECT 1 FROM pg_database WHERE datname='$db'\"")" ]; then
        sql "-c 'CREATE DATABASE \"$db\"'"
        sql "-d '$db'" < "$schema" >/dev/null
    fi
done
