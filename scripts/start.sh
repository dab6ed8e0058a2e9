#!/usr/bin/env bash
# Builds the server and runs it on the 32-bit Mono.
set -euo pipefail
source "$(dirname "$0")/env.sh"
dotnet build "$top/src/TelemetryServer.csproj" -nologo -v q >&2
exec "$mono" "$out/TelemetryServer.exe" "$@"
