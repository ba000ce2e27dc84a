#!/usr/bin/env bash
# ./run.sh       builds, starts MariaDB, fastcgi-mono-server4 and nginx on 127.0.0.1 and serves until stopped.
# ./run.sh test  the same, then runs the tests, stops what it started and exits with the tests' code.
set -e
cd "$(dirname "$0")"
ROOT=$PWD RUN=$PWD/.run PORT=8080
mkdir -p "$RUN"
dotnet build src -nologo -v q
cp stubs/login.aspx src/login.aspx

DB="mariadbd --no-defaults --user=root --datadir=$RUN/mysql --socket=$RUN/mysql.sock --bind-address=127.0.0.1 --port=3306 --lower-case-table-names=1"
SQL="mariadb --no-defaults --socket=$RUN/mysql.sock -uroot"
trap 'kill $(jobs -p) 2>/dev/null; wait' EXIT
NEW=
if [ ! -d "$RUN/mysql" ]; then
    mariadb-install-db --no-defaults --user=root --datadir="$RUN/mysql" --lower-case-table-names=1 >"$RUN/install.log"
    NEW=1
fi
$DB >"$RUN/mysql.log" 2>&1 &
until $SQL -e 'select 1' >/dev/null 2>&1; do sleep 1; done
if [ -n "$NEW" ]; then
    $SQL -e "create database pos character set utf8mb4 collate utf8mb4_unicode_ci;
             create user 'pos'@'127.0.0.1' identified by 'pos'; grant all on pos.* to 'pos'@'127.0.0.1';"
    $SQL pos <db/schema.sql
fi

fastcgi-mono-server4 /applications=/:"$ROOT/src/" /socket=tcp:127.0.0.1:9000 >"$RUN/fastcgi.log" 2>&1 &
cat >"$RUN/nginx.conf" <<CONF
daemon off;
pid $RUN/nginx.pid;
error_log $RUN/nginx.log;
events {}
http {
    access_log off;
    server {
        listen 127.0.0.1:$PORT;
        root $ROOT/src;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:9000;
        }
    }
}
CONF
nginx -c "$RUN/nginx.conf" -p "$RUN" &
URL="http://127.0.0.1:$PORT/membermergpoint.aspx"
until curl -sf -o /dev/null "$URL?MemberCode=0"; do sleep 1; done

if [ "$1" = test ]; then
    set +e
    dotnet test tests
    exit $?
fi
echo "Serving $URL?MemberCode=CODE (stand-in login: http://127.0.0.1:$PORT/login.aspx?LangID=1&Staffid=1). Ctrl-C stops."
wait
