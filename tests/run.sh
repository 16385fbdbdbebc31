#!/usr/bin/env bash
# Builds the solution and runs the tests under Mono (xunit console runner), with Xvfb for the screens.
# Needs the stand-ins running first: .ci/run starts them (see README).
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build Facturacion.slnx -c Release -nologo -v q
runner=$(ls "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
xml=$(mktemp)
status=0
export LD_LIBRARY_PATH=/tmp/printer-stub-bin${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}
MONO_IOMAP=all xvfb-run -a mono "$runner" tests/FacturacionWindows.Tests/bin/Release/net48/FacturacionWindows.Tests.dll -parallel none -xml "$xml" || status=$?
passed=$(grep -o 'passed="[0-9]*"' "$xml" | head -1 | tr -dc 0-9)
failed=$(grep -o 'failed="[0-9]*"' "$xml" | head -1 | tr -dc 0-9)
skipped=$(grep -o 'skipped="[0-9]*"' "$xml" | head -1 | tr -dc 0-9)
echo "${passed:-0} passed, ${failed:-0} failed, ${skipped:-0} skipped"
exit $status
