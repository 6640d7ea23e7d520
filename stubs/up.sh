#!/usr/bin/env bash
# Starts the stand-ins (idempotent): the HIS database on PostgreSQL (stubs/his/up.sh, which also
# reloads schema.sql and seed.sql) and the outside services (stubs/Services: insurance platform,
# payment platform refunds, patient-binding SOAP service), restarted with empty state.
set -euo pipefail
cd "$(dirname "$0")/.."
bash stubs/his/up.sh
dotnet build stubs/Services/Services.csproj -nologo -v q >/dev/null
PORT=${SERVICES_PORT:-18090}
PIDFILE=/tmp/backend-services-$PORT.pid
if [ -f "$PIDFILE" ]; then
  kill "$(cat "$PIDFILE")" 2>/dev/null || true
  for _ in $(seq 50); do (echo > /dev/tcp/127.0.0.1/$PORT) 2>/dev/null || break; sleep 0.1; done
fi
HIS_CONN="Host=127.0.0.1;Port=${HIS_PORT:-54329};Database=his;Username=postgres" SERVICES_PORT=$PORT nohup mono stubs/Services/bin/Debug/net48/Services.exe > /tmp/backend-services-$PORT.out 2>&1 &
echo $! > "$PIDFILE"
for _ in $(seq 100); do
  if (echo > /dev/tcp/127.0.0.1/$PORT) 2>/dev/null; then echo "stand-ins up: HIS on 127.0.0.1:${HIS_PORT:-54329}, services on 127.0.0.1:$PORT"; exit 0; fi
  sleep 0.2
done
cat /tmp/backend-services-$PORT.out >&2
exit 1
