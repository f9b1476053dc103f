#!/usr/bin/env bash
# Starts the server stand-in, then the app on the host stand-in; the server stops when the app ends.
set -e
cd "$(dirname "$0")/.."
bash stubs/hosts.sh
dotnet build stubs/Server -v q -nologo
dotnet build stubs/Host -v q -nologo
dotnet stubs/Server/bin/Debug/net10.0/Server.dll &
server=$!
trap 'kill $server' EXIT
for i in $(seq 100); do (echo > /dev/tcp/127.0.0.1/8087) 2>/dev/null && break; sleep 0.2; done
dotnet stubs/Host/bin/Debug/net10.0/Host.dll
