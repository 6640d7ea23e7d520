#!/usr/bin/env bash
# HIS stand-in: start script
#
# Stands in for the hospital's HIS database (an Oracle database) with a private
# PostgreSQL 15 cluster: listens on 127.0.0.1:$HIS_PORT (default 54329), data and socket in
# /tmp/his-pg-$HIS_PORT, runs as user postgres, trust authentication, UTF8, locale C.UTF-8.
# Starts the cluster if it is not running (creating it first if needed), then drops and
# recreates database "his" and loads schema.sql and seed.sql. Safe to run again.
set -euo pipefail

PORT="${HIS_PORT:-54329}"
HERE="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
cd /   # the server must not inherit a working folder the postgres user cannot read
DATA="/tmp/his-pg-${PORT}"
PGUSER_OS=postgres

if command -v pg_config >/dev/null 2>&1 && [ -x "$(pg_config --bindir)/initdb" ]; then
    BIN="$(pg_config --bindir)"
else
    BIN="$(ls -d /usr/lib/postgresql/*/bin 2>/dev/null | sort -V | tail -n 1)"
fi
if [ -z "${BIN}" ] || [ ! -x "${BIN}/initdb" ]; then
    echo "up.sh: PostgreSQL server binaries not found" >&2
    exit 1
fi

# Run a command as the postgres user (directly when already that user).
as_pg() {
    if [ "$(id -un)" = "${PGUSER_OS}" ]; then
        "$@"
    elif [ "$(id -u)" = 0 ]; then
        runuser -u "${PGUSER_OS}" -- "$@"
    else
        echo "up.sh: must run as root or as ${PGUSER_OS}" >&2
        exit 1
    fi
}

if [ ! -f "${DATA}/PG_VERSION" ]; then
    mkdir -p "${DATA}"
    if [ "$(id -u)" = 0 ]; then
        chown "${PGUSER_OS}:" "${DATA}"
    fi
    chmod 700 "${DATA}"
    as_pg "${BIN}/initdb" -D "${DATA}" -U postgres --auth=trust -E UTF8 --locale=C.UTF-8 >/dev/null
    {
        echo "listen_addresses = '127.0.0.1'"
        echo "port = ${PORT}"
        echo "unix_socket_directories = '${DATA}'"
    } >> "${DATA}/postgresql.conf"
fi

if ! as_pg "${BIN}/pg_ctl" -D "${DATA}" status >/dev/null 2>&1; then
    as_pg "${BIN}/pg_ctl" -D "${DATA}" -l "${DATA}/server.log" -w -t 60 start >/dev/null
fi

PSQL=("${BIN}/psql" -X -q -h 127.0.0.1 -p "${PORT}" -U postgres -v ON_ERROR_STOP=1)
export PGOPTIONS='-c client_min_messages=warning'

"${PSQL[@]}" -d postgres <<'SQL'
DROP DATABASE IF EXISTS his WITH (FORCE);
CREATE DATABASE his TEMPLATE template0 ENCODING 'UTF8' LC_COLLATE 'C.UTF-8' LC_CTYPE 'C.UTF-8';
ALTER DATABASE his SET search_path = oracompat, pg_catalog, public;
SQL

"${PSQL[@]}" -d his -1 -f "${HERE}/schema.sql"
"${PSQL[@]}" -d his -1 -f "${HERE}/seed.sql"
