#!/bin/sh
# Stand-in for the serial line to a P1500 unit (no unit or adapter here): builds ptyioctl.so,
# which lets Mono's SerialPort open a pty, and joins a pty, linked as LINK, to the unit's
# stand-in p1500.py with socat.
# Usage: p1500-line.sh [LINK [IMAGE [COMMAND...]]]   (LINK: /dev/ttyUSB0 when not given)
#   without COMMAND, the line stays up until it is stopped;
#   with COMMAND, it runs COMMAND with LD_PRELOAD and P1500_PORT=LINK set, then takes the line down.
set -e
dir=$(cd "$(dirname "$0")" && pwd)
link=${1:-/dev/ttyUSB0}
gcc -shared -fPIC -o "$dir/ptyioctl.so" "$dir/ptyioctl.c" -ldl
socat pty,raw,echo=0,link="$link" EXEC:"python3 $dir/p1500.py ${2:-}" &
unit=$!
if [ $# -le 2 ]; then
    wait $unit
    exit
fi
shift 2
while [ ! -e "$link" ] && kill -0 $unit 2>/dev/null; do sleep 0.1; done
status=0
P1500_PORT=$link LD_PRELOAD=$dir/ptyioctl.so "$@" || status=$?
kill $unit
exit $status
