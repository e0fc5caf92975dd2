#!/usr/bin/env bash
# Builds the solution and runs its tests against the private MariaDB of the repository.
# Starts that server (127.0.0.1:3307) when nothing answers there, and stops only a server it started.
set -euo pipefail
cd "$(dirname "$0")"

port=3307
started=""
if ! mysqladmin --protocol=tcp -h 127.0.0.1 -P "$port" -u repository -prepository ping >/dev/null 2>&1; then
  data="${TMPDIR:-/tmp}/enterprise-mariadb"
  if [ ! -d "$data/mysql" ]; then
    mkdir -p "$data"
    mariadb-install-db --no-defaults --user="$(id -un)" --datadir="$data" --auth-root-authentication-method=normal >/dev/null
  fi
  mariadbd --no-defaults --user="$(id -un)" --datadir="$data" --socket="$data/mysqld.sock" --pid-file="$data/mysqld.pid" \
    --bind-address=127.0.0.1 --port="$port" --lower-case-table-names=1 --skip-log-bin >"$data/server.log" 2>&1 &
  started=$!
  trap 'kill "$started" 2>/dev/null; wait "$started" 2>/dev/null || true' EXIT
  for _ in $(seq 1 60); do
    mysqladmin --no-defaults --socket="$data/mysqld.sock" -u root ping >/dev/null 2>&1 && break
    sleep 1
  done
  mysql --no-defaults --socket="$data/mysqld.sock" -u root <<'SQL'
CREATE DATABASE IF NOT EXISTS LocalRepository2;
CREATE USER IF NOT EXISTS 'repository'@'127.0.0.1' IDENTIFIED BY 'repository';
CREATE USER IF NOT EXISTS 'repository'@'localhost' IDENTIFIED BY 'repository';
GRANT ALL PRIVILEGES ON LocalRepository2.* TO 'repository'@'127.0.0.1';
GRANT ALL PRIVILEGES ON LocalRepository2.* TO 'repository'@'localhost';
SQL
fi
mysql --protocol=tcp -h 127.0.0.1 -P "$port" -u repository -prepository LocalRepository2 < Repository.sql

dotnet build Enterprise.sln
xvfb-run -a dotnet test Enterprise.sln --no-build "$@"
