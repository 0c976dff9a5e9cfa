#!/bin/bash
# Builds the IDE and its tests, then runs every test under Mono. Needs an X display (DISPLAY).
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build tests/VenomIDE2.Tests/VenomIDE2.Tests.csproj -nologo -v quiet
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
     tests/VenomIDE2.Tests/bin/Debug/net48/VenomIDE2.Tests.dll "$@"
