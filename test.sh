#!/usr/bin/env bash
# Builds the project and runs its tests. Unless DB_CONNECTION is set, it starts a throwaway MariaDB on
# 127.0.0.1 in a temporary data directory and stops it afterwards.
set -euo pipefail
cd "$(dirname "$0")"
if [ -z "${DB_CONNECTION:-}" ]; then
  dir=$(mktemp -d)
  user=(); [ "$(id -u)" = 0 ] && user=(--user=root)
  mariadb-install-db "${user[@]}" --datadir="$dir/data" --auth-root-authentication-method=normal >"$dir/install.log"
  port=${DB_PORT:-3399}
  mariadbd --no-defaults "${user[@]}" --datadir="$dir/data" --socket="$dir/sock" --pid-file="$dir/pid" \
    --bind-address=127.0.0.1 --port="$port" >"$dir/server.log" 2>&1 &
  server=$!
  trap 'kill $server; wait $server; rm -rf "$dir"' EXIT
  for _ in $(seq 60); do mariadb-admin --socket="$dir/sock" ping >/dev/null 2>&1 && break; sleep 0.5; done
  export DB_CONNECTION="Server=127.0.0.1;Port=$port;User ID=root;Password="
fi
dotnet test tests
