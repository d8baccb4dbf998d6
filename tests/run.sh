#!/bin/bash
# The README's test command: builds the solution, starts the stand-ins (stubs/start.sh) and runs the
# tests with xunit's console runner under Mono and Xvfb. Exits non-zero when the build or a test fails,
# or when no test ran.
set -e
cd "$(dirname "$0")/.."
dotnet build NAG_WEB.sln -c Release
bash stubs/start.sh
PACKAGES=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
RESULT=/tmp/nagweb-stubs/tests.xml
rm -f "$RESULT"
xvfb-run -a mono "$PACKAGES/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    tests/bin/Release/net48/NAG_WEB.Tests.dll -noshadow -xml "$RESULT"
grep -q 'total="[1-9]' "$RESULT" || { echo "no test ran"; exit 1; }
