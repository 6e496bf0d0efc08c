#!/usr/bin/env bash
# Builds the script, the stand-ins and the host program, then starts the host program on the built
# script in a scripts folder of its own (default run/scripts), reading commands from standard input.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build stubs/Host/Host.csproj -c Release -nologo -v q >&2
dotnet build src/Selvedex.MechanicOnCall.csproj -c Release -nologo -v q >&2
scripts=${1:-run/scripts}
mkdir -p "$scripts"
cp src/bin/Release/net48/Selvedex.MechanicOnCall.dll src/bin/Release/net48/LemonUI.SHVDN3.dll src/bin/Release/net48/iFruitAddon2.dll "$scripts/"
# The settings file ships with its defaults; one already in the scripts folder is kept.
[ -e "$scripts/Selvedex.MechanicOnCall.INI" ] || cp src/Selvedex.MechanicOnCall.INI "$scripts/"
exec mono stubs/Host/bin/Release/net48/ScriptHost.exe "$scripts"
