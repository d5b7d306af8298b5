#!/usr/bin/env bash
# Builds every project of the solution, then runs the tests under mono with xunit's console runner,
# under Xvfb (xvfb-run): the web interface's WinForms parts need an X display.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build ZallaLio.sln -nologo -v quiet
runner=$(ls "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
status=0
rm -f tests/ZallaLio.Tests/bin/results.xml
# Mono's FileSystemWatcher holds a thread per watcher, and every page each test's web host compiles gets watchers:
# hundreds of threads that every garbage collection stops, which made the run several times slower. The tests don't watch files.
MONO_MANAGED_WATCHER=disabled timeout 1200 xvfb-run -a mono "$runner" tests/ZallaLio.Tests/bin/Debug/ZallaLio.Tests.dll -noshadow -parallel none -xml tests/ZallaLio.Tests/bin/results.xml || status=$?
python3 - <<'PY'
import xml.etree.ElementTree as ET
a = ET.parse('tests/ZallaLio.Tests/bin/results.xml').getroot().find('assembly')
print(f"{a.get('passed')} passed, {a.get('failed')} failed, {a.get('skipped')} skipped")
PY
exit $status
