#!/bin/bash
# Builds the whole solution and runs every test under Mono.
set -e
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
dotnet build Bravorio.sln -nologo -v q
out=tests/Bravorio.Tests/bin/Debug
rm -f "$out/results.xml"
set +e
# Under Xvfb for the WinForms tests; without shadow copies so Mono finds native stand-ins beside the assemblies.
# A process that an unhandled exception leaves hanging is killed after 30 minutes.
timeout -k 30 1800 xvfb-run -a mono "$out/xunit.console.exe" "$out/Bravorio.Tests.dll" -parallel none -noshadow -xml "$out/results.xml"
rc=$?
set -e
[ -f "$out/results.xml" ] && grep -o '<assembly [^>]*>' "$out/results.xml" | sed -E 's/.*passed="([0-9]+)" failed="([0-9]+)" skipped="([0-9]+)".*/\1 passed, \2 failed, \3 skipped/'
exit $rc
