#!/usr/bin/env bash
# Starts the database stand-in: MariaDB in place of Microsoft SQL Server, on 127.0.0.1 with its
# own data folder, and (re)creates the database from db/schema.sql. Safe to run twice.
# Settings: SYSMANAGE_DB_PORT (3307), SYSMANAGE_DB_DATA (/tmp/sysmanage-mariadb), SYSMANAGE_DB_NAME (sysmanage).
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
port=${SYSMANAGE_DB_PORT:-3307}
data=${SYSMANAGE_DB_DATA:-/tmp/sysmanage-mariadb}
name=${SYSMANAGE_DB_NAME:-sysmanage}
client=(mariadb --protocol=tcp -h 127.0.0.1 -P "$port" -u root)

if [ ! -x /usr/sbin/mariadbd ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server >/dev/null
fi

if ! mariadb-admin --protocol=tcp -h 127.0.0.1 -P "$port" -u root ping >/dev/null 2>&1; then
    if [ ! -d "$data/mysql" ]; then
        mkdir -p "$data"
        mariadb-install-db --datadir="$data" --user=root --auth-root-authentication-method=normal \
            --lower-case-table-names=1 >/dev/null
    fi
    nohup /usr/sbin/mariadbd --no-defaults --datadir="$data" --user=root --port="$port" \
        --bind-address=127.0.0.1 --socket="$data/mariadb.sock" --pid-file="$data/mariadb.pid" \
        --sql-mode=MSSQL,NO_BACKSLASH_ESCAPES --lower-case-table-names=1 --character-set-server=utf8mb4 \
        --collation-server=utf8mb4_general_ci --skip-log-bin >"$data/server.log" 2>&1 &
    for _ in $(seq 1 60); do
        mariadb-admin --protocol=tcp -h 127.0.0.1 -P "$port" -u root ping >/dev/null 2>&1 && break
        sleep 1
    done
fi

"${client[@]}" -e "DROP DATABASE IF EXISTS $name; CREATE DATABASE $name CHARACTER SET utf8mb4;"
"${client[@]}" "$name" < "$here/schema.sql"
echo "MariaDB ready on 127.0.0.1:$port, database $name"
