#!/bin/bash
# Builds the IDE if needed and starts it from its output folder (the installation folder).
# Needs an X display (DISPLAY). The board stand-in (stubs/board) answers there on port COM1,
# the terminal's default, and the modem-line shim (stubs/ptymodem) is preloaded so that Mono's
# SerialPort opens its pty; the stand-in ends with the IDE. The flasher's stand-in
# (stubs/flasher: cmd.exe and vflash.cmd) is put on PATH, where File > Download OS finds it.
set -euo pipefail
# Files named on the command line are taken from the caller's folder; options (-L12) pass as they are.
args=()
for arg in "$@"; do [[ $arg == -?* || $arg == /* ]] || arg=$PWD/$arg; args+=("$arg"); done
cd "$(dirname "$0")"
export MONO_IOMAP=all
export PATH="$PWD/stubs/flasher:$PATH"
dotnet build VenomIDE2.csproj -nologo -v quiet
gcc -shared -fPIC -O2 -o bin/ptymodem.so stubs/ptymodem/ptymodem.c -ldl
cd bin/Debug/net48
rm -f COM1
python3 ../../../stubs/board/board.py COM1 &
board=$!
trap 'kill $board' EXIT
while [ ! -L COM1 ]; do kill -0 $board; sleep 0.1; done
LD_PRELOAD="$PWD/../../ptymodem.so" mono VenomIDE2.exe "${args[@]}"
