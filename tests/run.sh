#!/usr/bin/env bash
# Builds the winspool.drv stand-in and the solution, then runs the tests under Mono.
# Needs the services that README.md lists (MariaDB, cupsd, the file server) to be running.
set -euo pipefail
cd "$(dirname "$0")/.."
gcc -Wall -shared -fPIC -o stubs/winspool/libwinspool.drv.so stubs/winspool/winspool.c
dotnet build ValbeRex.sln
export LD_LIBRARY_PATH="$PWD/stubs/winspool${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
export WINSPOOL_DIR="${WINSPOOL_DIR:-$(mktemp -d)}"
mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
  tests/ObveNia.Tests/bin/Debug/net48/ObveNia.Tests.dll
