#!/usr/bin/env bash
# SelviLix, as root on Debian:
#   ./run.sh start   installs what is missing, builds, serves http://127.0.0.1:8080/ until Ctrl-C
#   ./run.sh test    the same, then runs the tests and stops every server it started
set -euo pipefail
cd "$(dirname "$0")"
root=$PWD
var=$root/var
case "${1:-}" in start|test) ;; *) echo "usage: $0 start|test" >&2; exit 2 ;; esac

packages="mono-complete mono-fastcgi-server4 nginx-light mariadb-server"
if ! dpkg -s $packages >/dev/null 2>&1; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y --no-install-recommends $packages
fi
(cd src && npm install --no-audit --no-fund)
dotnet build src/SelviLix.csproj
dotnet build stubs/sqlserver/sqlserver.csproj

wait_for() {
    for _ in $(seq 90); do "$@" >/dev/null 2>&1 && return; sleep 1; done
    echo "did not start: $*" >&2
    return 1
}
stop() {
    kill $(jobs -p) 2>/dev/null || true
    wait || true
}
trap stop EXIT
trap "exit 1" INT TERM

mkdir -p "$var/nginx"
[ -d "$var/mysql" ] || mariadb-install-db --no-defaults --user=root --datadir="$var/mysql" >"$var/mariadb-install.log"
mariadbd --no-defaults --user=root --datadir="$var/mysql" --socket="$var/mysql.sock" --bind-address=127.0.0.1 --port=3307 --skip-name-resolve \
    --pid-file="$var/mysql.pid" --log-error="$var/mariadb.log" &
wait_for mariadb-admin --socket="$var/mysql.sock" ping
mariadb --socket="$var/mysql.sock" -uroot <stubs/sqlserver/SelviLix.sql
dotnet stubs/sqlserver/bin/Debug/net10.0/sqlserver.dll 1433 "Server=127.0.0.1;Port=3307" >"$var/sqlserver.log" 2>&1 &
fastcgi-mono-server4 /applications=/:"$root/src" /socket=tcp:127.0.0.1:9000 >"$var/fastcgi.log" 2>&1 &
nginx -p "$root" -c nginx.conf &
wait_for curl -sf http://127.0.0.1:8080/Login

if [ "$1" = start ]; then
    echo "SelviLix is at http://127.0.0.1:8080/Login (Ctrl-C stops it)"
    wait
else
    dotnet test tests
fi
