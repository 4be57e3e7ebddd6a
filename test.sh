#!/usr/bin/env bash
# Builds the program and its tests, then runs every test under Mono and Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build tests/tgus2docx.Tests -c Release
MONO_IOMAP=all xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
  tests/tgus2docx.Tests/bin/Release/net48/tgus2docx.Tests.dll
