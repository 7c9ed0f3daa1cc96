#!/bin/bash
# Builds and runs the tests on the stand-in for the Windows host, with a fresh registry copy.
set -e
cd "$(dirname "$0")/.."
dotnet build -nologo -v q tests/VA_Chk_Fix.Tests.csproj
rm -rf run/test-registry
REGISTRY=$PWD/run/test-registry
. stubs/host.sh tests/bin/Debug/net48
cd tests/bin/Debug/net48
xvfb-run -a mono VA_Chk_Fix.Tests.exe
