#!/usr/bin/env bash
# Starts the program: builds it, runs the Seldenor service stand-in on 127.0.0.1 with the app's
# address settings pointed at it, then the phone stand-in, which reads touches from standard input.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build stubs/SeldenorServer -v q -nologo >&2
dotnet build stubs/Device -v q -nologo >&2
port=${PORT:-5080}
dotnet stubs/SeldenorServer/bin/Debug/net10.0/SeldenorServer.dll --urls "http://127.0.0.1:$port" >/dev/null 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
until (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do sleep 0.2; done
export SELDENOR_SERVICE_URL="http://127.0.0.1:$port" GOOGLE_GEOCODING_URL="http://127.0.0.1:$port/geocode/json"
dotnet stubs/Device/bin/Debug/net10.0/Device.dll
