#!/usr/bin/env bash
# Stand-in for a serial scale: socat makes a pty pair; FieldConnect opens the first end
# (ScaleCOMPort), and this script writes a reading such as "29.47 t" into the other end every
# two seconds. Usage: bash stubs/serial-scale.sh [port link, default /tmp/sydezo-scale]
port=${1:-/tmp/sydezo-scale}
socat pty,raw,echo=0,link="$port" pty,raw,echo=0,link="$port-feed" &
socat_pid=$!
trap 'kill $socat_pid' EXIT
while [ ! -e "$port-feed" ]; do sleep 0.1; done
while kill -0 $socat_pid 2>/dev/null; do
    printf '%d.%02d t\r\n' $((28 + RANDOM % 4)) $((RANDOM % 100)) > "$port-feed"
    sleep 2
done
