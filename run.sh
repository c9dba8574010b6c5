#!/bin/bash
# Builds the app and the IRAS API stand-in (stubs/IrasApiStub), starts the stand-in on
# 127.0.0.1:8081, fastcgi-mono-server4 on 127.0.0.1:9000 and nginx on http://localhost:8080/,
# and stops them all on exit.
#   ./run.sh        serves the app until Ctrl-C
#   ./run.sh test   runs the tests against it, then stops
set -e
cd "$(dirname "$0")"
root="$PWD"
run=$(mktemp -d)
trap 'kill $(jobs -p) 2>/dev/null; wait; rm -rf "$run"' EXIT
trap exit INT TERM
dotnet build src -v q -nologo
dotnet build stubs/IrasApiStub -v q -nologo
dotnet stubs/IrasApiStub/bin/Debug/net10.0/IrasApiStub.dll &
fastcgi-mono-server4 /applications=/:"$root/src" /socket=tcp:127.0.0.1:9000 &
mkdir "$run/tmp"
nginx -p "$run" -c "$root/nginx.conf" &
for i in $(seq 60); do
    curl -sf -o /dev/null http://localhost:8080/ && break
    sleep 1
done
if [ "$1" = test ]; then
    dotnet test tests -nologo
else
    echo "Serving http://localhost:8080/ (Ctrl-C stops)"
    wait
fi
