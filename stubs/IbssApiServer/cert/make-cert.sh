#!/usr/bin/env bash
# Makes the self-signed certificate of the building API stand-in (stubs/IbssApiServer):
# server.pfx (certificate and key, no password) for the server, server.pem (certificate only) for
# the clients, which trust it through SSL_CERT_FILE. It covers 127.0.0.1 and localhost.
set -euo pipefail
cd "$(dirname "$0")"
key=$(mktemp)
trap 'rm -f "$key"' EXIT
openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -keyout "$key" -out server.pem \
    -subj "/CN=127.0.0.1" \
    -addext "subjectAltName=IP:127.0.0.1,DNS:localhost" \
    -addext "basicConstraints=critical,CA:true" \
    -addext "keyUsage=critical,digitalSignature,keyEncipherment,keyCertSign" \
    -addext "extendedKeyUsage=serverAuth"
openssl pkcs12 -export -in server.pem -inkey "$key" -out server.pfx -passout pass:
