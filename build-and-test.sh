#!/usr/bin/env bash
# Builds the script, the stand-ins and the tests, then runs the tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build tests/Selvedex.MechanicOnCall.Tests.csproj -c Release -nologo -v q
set +e
mono "$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
	tests/bin/Release/net48/Selvedex.MechanicOnCall.Tests.dll -noshadow "$@" | tee /tmp/xunit-out.txt
rc=${PIPESTATUS[0]}
set -e
# The plain closing line: "N passed, N failed".
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' /tmp/xunit-out.txt |
	awk '{ printf "%d passed, %d failed, %d skipped\n", $1-$2-$3-$4, $2+$3, $4 }'
exit $rc
