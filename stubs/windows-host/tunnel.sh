#!/usr/bin/env bash
# Stand-in for a running WireGuard tunnel service: it checks that its configuration exists and stays up until stopped.
[ -f "$1" ] || { echo "tunnel: no configuration $1" >&2; exit 1; }
exec sleep infinity
