#!/usr/bin/env bash
# bash run.sh test: builds, starts a throwaway PostgreSQL, runs the tests under Mono, stops the server.
# bash run.sh example [file.sql ...] UserID ManageDepartmentsID CustomerName ChargePaymentIDs: the same for the example,
# with each file.sql loaded after the schema.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
port=${WYGL_PGPORT:-55432}
pgbin=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -n 1)
data=$(mktemp -d)
as_pg() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }

start_db() {
    [ "$(id -u)" = 0 ] && chown postgres "$data"
    as_pg "$pgbin/initdb" -D "$data/db" -U postgres -A trust >/dev/null
    as_pg "$pgbin/pg_ctl" -D "$data/db" -l "$data/log" -o "-p $port -k $data -c listen_addresses=localhost" -w start >/dev/null
    trap stop_db EXIT
    export WYGL_CONNECTION="Host=localhost;Port=$port;Username=postgres;Database=postgres"
    for sql in stubs/COSystemLib/tsql.sql db/schema.sql "$@"; do
        psql -q -h localhost -p "$port" -U postgres -d postgres -v ON_ERROR_STOP=1 -f "$sql" >/dev/null
    done
}
stop_db() { as_pg "$pgbin/pg_ctl" -D "$data/db" -m fast -w stop >/dev/null; rm -rf "$data"; }

case "${1:-}" in
test)
    dotnet build tests/WyglClass.Tests.csproj -nologo -v q
    start_db
    runner=$(dotnet nuget locals global-packages -l | sed 's/^[^:]*: *//')xunit.runner.console/2.9.3/tools/net472/xunit.console.exe
    status=0
    mono "$runner" tests/bin/Debug/net48/WyglClass.Tests.dll -parallel none | tee "$data/out" || status=$?
    # The plain closing line: N passed, N failed.
    awk -F'[:,] *' '/Total:/ { print "tests: " $2 - $4 - $6 - $8 " passed, " $4 + $6 " failed, " $8 " skipped" }' "$data/out"
    exit $status
    ;;
example)
    shift
    [ $# -ge 4 ] || { echo "usage: bash run.sh example [file.sql ...] UserID ManageDepartmentsID CustomerName ChargePaymentIDs" >&2; exit 2; }
    dotnet build example/WyglClass.Example.csproj -nologo -v q >/dev/null
    start_db "${@:1:$#-4}"
    mono example/bin/Debug/net48/WyglClass.Example.exe "${@: -4}"
    ;;
*)
    echo "usage: bash run.sh test | example [file.sql ...] UserID ManageDepartmentsID CustomerName ChargePaymentIDs" >&2
    exit 2
    ;;
esac
