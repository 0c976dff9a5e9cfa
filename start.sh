#!/bin/bash
# Builds the IDE if needed and starts it from its output folder (the installation folder).
# Needs an X display (DISPLAY).
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build VenomIDE2.csproj -nologo -v quiet
cd bin/Debug/net48
exec mono VenomIDE2.exe "$@"
