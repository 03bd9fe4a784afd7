#!/usr/bin/env bash
# Starts or stops the Mqtt.Tests broker: Debian's mosquitto on 127.0.0.1:1883, with a password file made here for the
# user and password that tests/Mqtt.Tests/appsettings.json holds (no anonymous connections).
# Usage: bash tests/Mqtt.Tests/mosquitto.sh start|stop
set -euo pipefail
dir="${TMPDIR:-/tmp}/mqtt-tests-broker"

case "${1:-}" in
  start)
    mkdir -p "$dir"
    rm -f "$dir/passwd"
    touch "$dir/passwd"
    mosquitto_passwd -b "$dir/passwd" mqtt-tests mqtt-tests-password
    chown -R mosquitto "$dir" 2>/dev/null || true
    cat > "$dir/mosquitto.conf" <<CONF
listener 1883 127.0.0.1
allow_anonymous false
password_file $dir/passwd
pid_file $dir/mosquitto.pid
CONF
    mosquitto -d -c "$dir/mosquitto.conf"
    # Wait until the listener accepts connections.
    for _ in $(seq 1 50); do
      if (exec 3<>/dev/tcp/127.0.0.1/1883) 2>/dev/null; then exit 0; fi
      sleep 0.1
    done
    echo "mosquitto did not start on 127.0.0.1:1883" >&2
    exit 1
    ;;
  stop)
    if [ -f "$dir/mosquitto.pid" ]; then
      kill "$(cat "$dir/mosquitto.pid")" 2>/dev/null || true
      rm -f "$dir/mosquitto.pid"
    fi
    ;;
  *)
    echo "usage: $0 start|stop" >&2
    exit 2
    ;;
esac
