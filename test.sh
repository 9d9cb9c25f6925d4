#!/bin/sh
# Builds the program and its tests, then runs the tests under Mono in a virtual display with a window manager
set -e
cd "$(dirname "$0")"
dotnet build tests/Tests.csproj
RUNNER="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
LANG=it_IT.UTF-8 xvfb-run -a sh -c 'openbox >/dev/null 2>&1 & sleep 1; exec mono "$@"' sh "$RUNNER" tests/bin/Debug/net48/Tests.dll -noappdomain "$@"
