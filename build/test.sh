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
# Mono can crash on a signal as the runner ends, after the results file is written (xunit's known trouble with
# Mono's application domains): such a run is judged by that file, which has every test's outcome.
python3 - "$status" <<'PY'
import sys, xml.etree.ElementTree as ET
a = ET.parse('tests/ZallaLio.Tests/bin/results.xml').getroot().find('assembly')
print(f"{a.get('passed')} passed, {a.get('failed')} failed, {a.get('skipped')} skipped")
status = int(sys.argv[1])
if status > 128:
    print(f"the runner ended on signal {status - 128} after writing its results")
    status = 0 if a.get('failed') == '0' and a.get('errors') == '0' and int(a.get('total')) > 0 else 1
sys.exit(status)
PY
