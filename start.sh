#!/usr/bin/env bash
# Starts the widget service stand-in on loopback, then the Android head on the stand-in host with
# MIVONIA_BASE_URL pointing at it. The host prints the home page and reads touches from standard input.
set -euo pipefail
cd "$(dirname "$0")"
port=${WIDGET_PORT:-5080}
dotnet build stubs/WidgetService -v q --nologo >&2
dotnet build stubs/Launcher -v q --nologo >&2
dotnet stubs/WidgetService/bin/Debug/net10.0/WidgetService.dll --urls "http://127.0.0.1:$port" --Logging:LogLevel:Default=Warning &
service=$!
trap 'kill $service' EXIT
until (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do sleep 0.2; done
MIVONIA_BASE_URL="http://127.0.0.1:$port" dotnet stubs/Launcher/bin/Debug/net10.0/Launcher.dll
