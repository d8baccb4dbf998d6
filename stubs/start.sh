#!/bin/bash
# Starts the stand-ins that these machines lack, for the README's commands and the tests:
# MariaDB (Debian's mariadb-server) when it isn't running, the NAGWEB database with db/schema.sql and
# stubs/sample.sql (only when the database is new), stubs/SqlServer (TDS on 127.0.0.1:1433) and
# stubs/NagWebService (HTTP on 127.0.0.1:8080). Running it again is harmless.
set -e
cd "$(dirname "$0")/.."
LOG=${STUBS_LOG:-/tmp/nagweb-stubs}
mkdir -p "$LOG"

if ! mysqladmin ping >/dev/null 2>&1; then
    mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
    (setsid mysqld_safe >"$LOG/mariadb.log" 2>&1 &)
    for i in $(seq 60); do mysqladmin ping >/dev/null 2>&1 && break; sleep 1; done
fi
mysql -e "CREATE USER IF NOT EXISTS 'nagweb'@'localhost' IDENTIFIED BY 'nagweb';
          CREATE USER IF NOT EXISTS 'nagweb'@'127.0.0.1' IDENTIFIED BY 'nagweb';
          GRANT ALL ON NAGWEB.* TO 'nagweb'@'localhost';
          GRANT ALL ON NAGWEB.* TO 'nagweb'@'127.0.0.1';"
if ! mysql NAGWEB -e "SELECT 1 FROM WEB_KANRI LIMIT 1" >/dev/null 2>&1; then
    mysql -e "CREATE DATABASE IF NOT EXISTS NAGWEB CHARACTER SET utf8mb4"
    mysql NAGWEB < db/schema.sql
    mysql NAGWEB < stubs/sample.sql
fi

# start NAME PORT: builds the stand-in when needed and starts it in the background once.
start() {
    if ! (exec 3<>/dev/tcp/127.0.0.1/$2) 2>/dev/null; then
        [ -f stubs/$1/bin/Release/net10.0/$1.dll ] || dotnet build stubs/$1 -c Release >"$LOG/$1.build.log"
        (setsid dotnet stubs/$1/bin/Release/net10.0/$1.dll >"$LOG/$1.log" 2>&1 &)
        for i in $(seq 60); do (exec 3<>/dev/tcp/127.0.0.1/$2) 2>/dev/null && break; sleep 1; done
    fi
}
start SqlServer "${TDS_PORT:-1433}"
start NagWebService "${NAGWEB_PORT:-8080}"
