#!/usr/bin/env bash
# Starts the mail service under Mono as a process named MailService (the name CyrenClient watches for):
# Mono names a process after its runtime binary, so the runtime runs from a copy of that name.
set -euo pipefail
bin="$(cd "$(dirname "$0")/MailService/bin/Debug" && pwd)"
cp -f "$(readlink -f "$(command -v mono)")" "$bin/MailService"
cd "$bin"
exec ./MailService MailService.exe "$@"
