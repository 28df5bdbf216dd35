#!/usr/bin/env bash
# Builds and starts the site and the SPEPS stand-in, runs the tests over HTTP, then stops what it started.
cd "$(dirname "$0")"
./start.sh || exit 1
dotnet test tests/Security.Tests.csproj -nologo
status=$?
kill $(cat run/*.pid)
exit $status
