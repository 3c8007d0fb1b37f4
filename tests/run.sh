#!/usr/bin/env bash
# The one test command: builds, starts what the tests need on 127.0.0.1, runs every test,
# prints "N passed, N failed" and stops what it started (by process id).
set -u
cd "$(dirname "$0")/.."
ROOT=$(pwd)
export MONO_IOMAP=all
export PORTAL_PORT=${PORTAL_PORT:-8081} QINPUT_PORT=${QINPUT_PORT:-8082} SQL_PORT=${SQL_PORT:-14330}
LOGS=${LOGS:-/tmp/backend-tests}; mkdir -p "$LOGS"
pids=()
stop_all() { for p in "${pids[@]}"; do kill -- "-$p" 2>/dev/null || kill "$p" 2>/dev/null; done; }
trap stop_all EXIT
start() { # start NAME CMD...: runs CMD in its own process group, logs to $LOGS/NAME.log
  local name=$1; shift
  setsid "$@" >"$LOGS/$name.log" 2>&1 & pids+=($!)
}

dotnet build BackEnd.slnx -nologo -v q || { echo "0 passed, 1 failed"; exit 1; }

# A display for the WinForms tests.
export DISPLAY=${DISPLAY:-:99}
start xvfb Xvfb "$DISPLAY" -screen 0 1280x1024x24
for i in $(seq 50); do [ -S "/tmp/.X11-unix/X${DISPLAY#:}" ] && break; sleep 0.2; done
# Mono's file dialogs open in the Desktop folder and, where it is missing (a fresh machine), stop on a message box.
export XDG_DESKTOP_DIR="$LOGS"

# --- services (each part adds its own start line here) ---
# The portal from a copy whose templates (xml/ is samples/) name the SQL Server stand-in's SQL_PORT.
rm -rf "$LOGS/portal"; cp -rL portal "$LOGS/portal"
sed -i "s/127\.0\.0\.1,14330;/127.0.0.1,$SQL_PORT;/" "$LOGS/portal"/xml/*.xml
start portal bash scripts/serve-site.sh "$LOGS/portal" "$PORTAL_PORT"
# The portal once more, its QProtel.config without the QUsers node (sign-in is skipped).
export PORTAL_NOUSERS_PORT=${PORTAL_NOUSERS_PORT:-8091}
rm -rf "$LOGS/portal-nousers"; cp -r portal "$LOGS/portal-nousers"
sed -i '/<QUsers>/,/<\/QUsers>/d' "$LOGS/portal-nousers/QProtel.config"
start portal-nousers bash scripts/serve-site.sh "$LOGS/portal-nousers" "$PORTAL_NOUSERS_PORT"
# The sample input site, from a copy whose templates name the SQL Server stand-in's SQL_PORT.
rm -rf "$LOGS/qinput"; cp -r QInput "$LOGS/qinput"
sed -i "s/127\.0\.0\.1,14330;/127.0.0.1,$SQL_PORT;/" "$LOGS/qinput"/*.xml
start qinput bash scripts/serve-site.sh "$LOGS/qinput" "$QINPUT_PORT"
# The SQL Server stand-in on a fresh school database (samples/school.sql); wait until it listens.
rm -f "$LOGS/school.db"
start sqlserver mono stubs/SqlServer/bin/Debug/SqlServer.exe "$SQL_PORT" "$LOGS/school.db" samples/school.sql
for i in $(seq 50); do (exec 3<>"/dev/tcp/127.0.0.1/$SQL_PORT") 2>/dev/null && break; sleep 0.2; done

sleep 3
# A test that hangs (a window left waiting) ends the run after 5 minutes and counts as failed.
dotnet test BackEnd.slnx --no-build -nologo --blame-hang-timeout 5m --blame-hang-dump-type none 2>&1 | tee "$LOGS/test.log"
rc=${PIPESTATUS[0]}
line=$(grep -E "^(Passed|Failed)!" "$LOGS/test.log" | tail -1)
passed=$(echo "$line" | sed -E 's/.*Passed: *([0-9]+).*/\1/'); failed=$(echo "$line" | sed -E 's/.*Failed: *([0-9]+),.*/\1/')
[ -n "$line" ] || { passed=0; failed=1; }
grep -q "^Test Run Aborted" "$LOGS/test.log" && failed=$((failed+1))
echo "$passed passed, $failed failed"
exit $rc
