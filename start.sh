#!/bin/sh
# Starts SelroVik as Android would, against the API stand-in (see stubs/AndroidLauncher/Program.cs):
#   ./start.sh [roamer://LINK] [--title T --message M --action A --actionUri U]  (commands on stdin)
# It builds the launcher and the API stand-in, starts the stand-in on a free port, trusts its certificate
# (a bundle of the system's and the stand-in's) and runs the launcher on a fresh device (DEVICE_DATA_DIR
# keeps one between runs).
set -e
root=$(cd "$(dirname "$0")" && pwd)
work=$(mktemp -d)
server=
trap 'if [ -n "$server" ]; then kill "$server" 2>/dev/null || true; fi; rm -rf "$work"' EXIT INT TERM
for project in stubs/IbssApiServer/IbssApiServer.csproj stubs/AndroidLauncher/AndroidLauncher.csproj; do
    dotnet build "$root/$project" -nologo > "$work/build.txt" 2>&1 || { cat "$work/build.txt" >&2; exit 1; }
done
system="${SSL_CERT_FILE:-/etc/ssl/certs/ca-certificates.crt}"
if [ -f "$system" ]; then cat "$system" > "$work/ca.pem"; fi
cat "$root/stubs/IbssApiServer/cert/server.pem" >> "$work/ca.pem"

dotnet "$root/stubs/IbssApiServer/bin/Debug/net10.0/IbssApiServer.dll" --port 0 > "$work/api.txt" &
server=$!
tries=0
until grep -qs '^SELROVIK_API_URL=' "$work/api.txt"; do
    tries=$((tries + 1))
    if [ "$tries" -gt 300 ] || ! kill -0 "$server" 2>/dev/null; then echo "the API stand-in did not start" >&2; exit 1; fi
    sleep 0.1
done

export SELROVIK_API_URL="$(sed -n 's/^SELROVIK_API_URL=//p' "$work/api.txt")"
export SSL_CERT_FILE="$work/ca.pem"
export DEVICE_DATA_DIR="${DEVICE_DATA_DIR:-$work/device}"
echo "API stand-in at $SELROVIK_API_URL, code $(sed -n 's/^SELROVIK_API_CODE=//p' "$work/api.txt")" >&2
dotnet "$root/stubs/AndroidLauncher/bin/Debug/net10.0/AndroidLauncher.dll" "$@"
