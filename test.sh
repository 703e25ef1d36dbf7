#!/usr/bin/env bash
# Builds everything (the companion, the game with its stand-ins, the tests) and runs every test.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build All.slnx -nologo -v q -clp:NoSummary
dotnet test tests/DradeRa.Tests/DradeRa.Tests.csproj --no-build -nologo
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
MONO_IOMAP=all xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
  tests/JalteLioCompanion.Tests/bin/Debug/net48/JalteLioCompanion.Tests.dll
