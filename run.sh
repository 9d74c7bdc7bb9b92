#!/usr/bin/env bash
# Starts the program here: builds, starts the service stand-in (stubs/Server) on this machine, puts the scanner
# plug-in with its M3 SDK stand-in into \Windows\Scanner (/Windows/Scanner) and runs AllaRia2.exe under Mono,
# under xvfb-run when there is no display. Barcodes are "scanned" by appending lines to the file $IMAGER_INPUT.
set -e
cd "$(dirname "$0")"
dotnet build AllaRia.slnx -v q -nologo
mkdir -p /Windows/Scanner
cp M3BlackScanner/bin/Debug/net48/Scanner.dll M3BlackScanner/bin/Debug/net48/M3Sdk.dll /Windows/Scanner/
export ALLARIA_SERVICE_URL=${ALLARIA_SERVICE_URL:-http://127.0.0.1:7076}
export IMAGER_INPUT=${IMAGER_INPUT:-/tmp/allaria-imager.txt}
export MONO_IOMAP=all MONO_PATH=/Windows/Scanner LANG=ru_RU.UTF-8
touch "$IMAGER_INPUT"
if ! curl -sf "$ALLARIA_SERVICE_URL/speedtest" >/dev/null; then
    (cd stubs/Server/bin/Debug/net48 && exec mono Server.exe "$ALLARIA_SERVICE_URL/") &
    trap 'kill $! 2>/dev/null' EXIT
    sleep 2
fi
echo "Scanner input: $IMAGER_INPUT (lines <symbology><TAB><text>)"
cd AllaRia2/bin/Debug/net48
# Without a window manager Mono never activates a window (the archive fills its list on activation): under
# xvfb-run, openbox is started when it is installed.
if [ -z "$DISPLAY" ]; then
    xvfb-run -a sh -c 'if command -v openbox >/dev/null; then openbox & fi; exec mono AllaRia2.exe'
else
    mono AllaRia2.exe
fi
