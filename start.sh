#!/bin/bash
# Builds the site, starts MariaDB with the GTD database, then fastcgi-mono-server4 and nginx:
# the page answers at http://127.0.0.1:8080/FrontEnd/GTDOrderDetails.aspx. Server output goes to run/.
set -e
cd "$(dirname "$0")"
dotnet build src/Web.csproj
mkdir -p run
service mariadb start
mysql < db/gtd.sql
mysql -e "CREATE USER IF NOT EXISTS gtd IDENTIFIED BY 'gtd'; GRANT ALL ON gtd.* TO gtd;"
pkill -f fastcgi-mono-server4 || true
pkill -x nginx || true
sleep 1
nohup fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9000 > run/fastcgi.log 2>&1 &
nginx -p "$PWD/" -c nginx.conf
curl -sf --retry 60 --retry-delay 1 --retry-all-errors -o /dev/null "http://127.0.0.1:8080/FrontEnd/GTDOrderDetails.aspx?param=start"
echo "started: http://127.0.0.1:8080/FrontEnd/GTDOrderDetails.aspx"
