#!/bin/bash
# Builds the whole solution and runs every test under Mono.
set -e
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
dotnet build Bravorio.sln -nologo -v q
out=tests/Bravorio.Tests/bin/Debug
rm -f "$out/results.xml"
set +e
# An Xvfb for the WinForms tests. It picks a display number whose sockets are free itself, because
# xvfb-run -a only looks at lock files and runs the tests without a server after ten refused numbers.
Xvfb -displayfd 3 -nolisten tcp -screen 0 1280x1024x24 3>"$out/display" 2>"$out/xvfb.log" &
xvfb=$!
for i in $(seq 100); do [ -s "$out/display" ] && break; sleep 0.1; done
[ -s "$out/display" ] || { cat "$out/xvfb.log"; echo "Xvfb did not start"; kill $xvfb; exit 1; }
export DISPLAY=:$(cat "$out/display")
# Without shadow copies so Mono finds native stand-ins beside the assemblies.
# A process that an unhandled exception leaves hanging is killed after 30 minutes.
timeout -k 30 1800 mono "$out/xunit.console.exe" "$out/Bravorio.Tests.dll" -parallel none -noshadow -xml "$out/results.xml"
rc=$?
kill $xvfb
set -e
[ -f "$out/results.xml" ] && grep -o '<assembly [^>]*>' "$out/results.xml" | sed -E 's/.*passed="([0-9]+)" failed="([0-9]+)" skipped="([0-9]+)".*/\1 passed, \2 failed, \3 skipped/'
exit $rc
