#!/bin/sh
# Stand-in for the radio module, which these machines lack. Builds ptyshim.so, then links a pty
# made with socat to /tmp/ttyE22, the port to type into E22's port box, and runs on its other end
# the device program module.py (family, frequency index, power: defaults give E22-400T22S), or,
# with "rb FOLDER", lrzsz's rb, which receives YMODEM downloads into FOLDER, one after another.
# Usage: stubs/module.sh [family [frequency [power]]] | stubs/module.sh rb FOLDER
cd "$(dirname "$0")" || exit 1
gcc -shared -fPIC -o ptyshim.so ptyshim.c -ldl || exit 1
if [ "$1" = rb ]; then
    cd "$2" && exec socat PTY,link=/tmp/ttyE22,raw,echo=0 SYSTEM:"while rb -y; do true; done",pty,raw,echo=0
fi
exec socat PTY,link=/tmp/ttyE22,raw,echo=0 EXEC:"python3 -u module.py${*:+ $*}"
