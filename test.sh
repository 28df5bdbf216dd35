#!/usr/bin/env bash
# Builds and starts the site and the SPEPS stand-in, runs the tests over HTTP, then stops what it started.
cd "$(dirname "$0")"
./start.sh || exit 1
dotnet test tests/Security.Tests.csproj -nologo | tee run/test.log
status=${PIPESTATUS[0]}
sed -n 's/.*Failed: *\([0-9]*\), Passed: *\([0-9]*\).*/Tests: \2 passed, \1 failed/p' run/test.log
kill $(cat run/*.pid)
exit $status
