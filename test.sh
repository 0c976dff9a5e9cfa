#!/bin/bash
# Builds the IDE and its tests, then runs every test under Mono. Needs an X display (DISPLAY).
# The tests start the board stand-in (stubs/board) themselves; the modem-line shim
# (stubs/ptymodem) is built here and preloaded so that Mono's SerialPort opens its pty; the
# flasher's stand-in (stubs/flasher) is put on PATH for the flashing test.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
export PATH="$PWD/stubs/flasher:$PATH"
dotnet build tests/VenomIDE2.Tests/VenomIDE2.Tests.csproj -nologo -v quiet
mkdir -p bin
gcc -shared -fPIC -O2 -o bin/ptymodem.so stubs/ptymodem/ptymodem.c -ldl
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
LD_PRELOAD="$PWD/bin/ptymodem.so" \
mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
     tests/VenomIDE2.Tests/bin/Debug/net48/VenomIDE2.Tests.dll "$@"
