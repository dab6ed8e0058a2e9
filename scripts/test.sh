#!/usr/bin/env bash
# Installs what is missing, builds the server and its tests, and runs every test on the 32-bit Mono.
set -euo pipefail
source "$(dirname "$0")/env.sh"
dotnet build "$top/tests/TelemetryServer.Tests.csproj" -nologo -v q
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
set +e
"$mono" "$runner" "$top/tests/bin/Debug/net48/TelemetryServer.Tests.dll" -noappdomain | tee "$top/tests/bin/results.txt"
rc=${PIPESTATUS[0]}
set -e
# The plain closing line: "N passed, N failed".
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' "$top/tests/bin/results.txt" \
  | awk '{ print "tests: " $1 - $2 - $3 - $4 " passed, " $2 + $3 " failed, " $4 " skipped" }'
exit "$rc"
