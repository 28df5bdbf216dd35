#!/usr/bin/env bash
# Builds the site and serves it at http://127.0.0.1:8080/Default.aspx, with the SPEPS stand-in at
# http://127.0.0.1:8081/. The servers run in the background; stop them with: kill $(cat run/*.pid)
set -e
cd "$(dirname "$0")"
dotnet build src/Security.csproj -nologo -v q
mkdir -p run/tmp
for app in 9080:src 9081:stubs/speps; do
    port=${app%%:*} dir=${app#*:}
    fastcgi-mono-server4 /applications=/:"$PWD/$dir"/ /socket=tcp:127.0.0.1:$port > run/mono-$port.log 2>&1 &
    echo $! > run/mono-$port.pid
done
nginx -p "$PWD" -c "$PWD/nginx.conf"
# The first request compiles App_LocalResources; Mono fails requests that race it, so make it here, alone.
for i in $(seq 60); do curl -sf -o /dev/null http://127.0.0.1:8080/Default.aspx && break; sleep 2; done
echo "Site: http://127.0.0.1:8080/Default.aspx  SPEPS stand-in: http://127.0.0.1:8081/"
