#!/bin/bash
# Builds VA_Chk_Fix and starts it on the stand-in for the Windows host (stubs/host.sh), under
# Xvfb where there is no display.
set -e
cd "$(dirname "$0")"
dotnet build -nologo -v q VA_Chk_Fix.csproj
. stubs/host.sh bin/Debug/net48
cd bin/Debug/net48
if [ -n "$DISPLAY" ]; then mono VA_Chk_Fix.exe; else xvfb-run -a mono VA_Chk_Fix.exe; fi
