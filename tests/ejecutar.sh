#!/usr/bin/env bash
# Builds everything and runs every test, starting what the tests need: an Xvfb display.
set -euo pipefail
cd "$(dirname "$0")/.."
xvfb-run -a -s "-screen 0 1024x768x24" dotnet test Dalrazo.Rf.sln "$@"
