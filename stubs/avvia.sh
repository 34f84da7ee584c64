#!/usr/bin/env bash
# Starts RadMeter here: builds, starts the server stand-in on this machine, then the host launcher,
# which starts MainActivity. Each setting can be given in the environment beforehand.
set -e
cd "$(dirname "$0")/.."
dotnet build RadMeter.slnx -v q -nologo
export RADMETER_PORTA=${RADMETER_PORTA:-8765}
export RADMETER_SERVER=${RADMETER_SERVER:-http://127.0.0.1:$RADMETER_PORTA/}
export RADMETER_GPS=${RADMETER_GPS-41.9,12.5}
dotnet stubs/Server/bin/Debug/net10.0/RadMeterServer.dll &
trap "kill $!" EXIT
sleep 1
dotnet stubs/Host/bin/Debug/net10.0/RadMeterHost.dll
