#!/usr/bin/env bash
# Starts the local stand-in of the B2C sign-in service (stubs/B2CStandIn) for the tests and the
# example: maps the authority's host name to this machine, makes and trusts a self-signed certificate
# for it, builds the stand-in and runs it in the background on https port 443. Idempotent; runs as root.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
host=id.vendor.example
run="$here/.run"
mkdir -p "$run"

grep -q " $host\$" /etc/hosts || printf "\n127.0.0.1 %s\n" "$host" >> /etc/hosts

if [ ! -f "$run/$host.crt" ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 365 -subj "/CN=$host" -addext "subjectAltName=DNS:$host" \
    -keyout "$run/$host.key" -out "$run/$host.crt" 2>/dev/null
fi
if ! cmp -s "$run/$host.crt" "/usr/local/share/ca-certificates/$host.crt"; then
  cp "$run/$host.crt" "/usr/local/share/ca-certificates/$host.crt"
  update-ca-certificates >/dev/null 2>&1
fi

if [ -f "$run/pid" ] && kill -0 "$(cat "$run/pid")" 2>/dev/null; then
  exit 0
fi
dotnet build "$here/B2CStandIn" -c Release -o "$run/bin" >"$run/build.log" 2>&1 || { cat "$run/build.log"; exit 1; }
nohup dotnet "$run/bin/B2CStandIn.dll" --urls https://localhost:443 \
  --Kestrel:Certificates:Default:Path="$run/$host.crt" --Kestrel:Certificates:Default:KeyPath="$run/$host.key" \
  >"$run/standin.log" 2>&1 &
echo $! > "$run/pid"
for _ in $(seq 60); do
  curl -s -o /dev/null "https://$host/" && exit 0
  sleep 1
done
echo "The B2C stand-in did not answer; see $run/standin.log" >&2
exit 1
