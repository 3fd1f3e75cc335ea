#!/bin/bash
# Starts the stand-in for the LnlWebService SOAP service on http://localhost:5080 and https://localhost:5443.
# Usage: stubs/LnlWebService/start.sh TOKEN
cd "$(dirname "$0")" || exit 1
if [ ! -f localhost.crt ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -days 365 -subj /CN=localhost -addext subjectAltName=DNS:localhost \
        -keyout localhost.key -out localhost.crt 2>/dev/null
fi
# cert-sync adds a new certificate in one run and drops one that an earlier run left (same name) in the next.
for i in 1 2; do cert-sync --user localhost.crt >/dev/null; done
exec dotnet run -- --Token="$1" --Kestrel:Endpoints:Http:Url=http://localhost:5080 \
    --Kestrel:Endpoints:Https:Url=https://localhost:5443 --Kestrel:Endpoints:Https:Certificate:Path=localhost.crt \
    --Kestrel:Endpoints:Https:Certificate:KeyPath=localhost.key
