#!/bin/bash
# Builds and runs the tests against the LnlWebService stand-in, installing Mono where it is missing.
cd "$(dirname "$0")/.." || exit 1
command -v mono >/dev/null || { apt-get update && apt-get install -y mono-devel ca-certificates-mono; } || exit 1
setsid stubs/LnlWebService/start.sh test-token > /tmp/LnlWebService.log 2>&1 &
trap 'kill -- -$!' EXIT
for i in $(seq 120); do curl -so /dev/null http://localhost:5080 && break; sleep 1; done
dotnet test tests
