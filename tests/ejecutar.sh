#!/usr/bin/env bash
# Builds everything and runs every test, starting what the tests need: an Xvfb display, the SMTP
# receiver (127.0.0.1:2525), the SOAP error-service stand-in (127.0.0.1:8731) and a MariaDB server
# (127.0.0.1:3307, user rf) with its data in a temporary folder.
set -euo pipefail
cd "$(dirname "$0")/.."
trabajo=$(mktemp -d)
pids=()
terminar() { kill "${pids[@]}" 2>/dev/null || true; rm -rf "$trabajo"; }
trap terminar EXIT

dotnet build Dalrazo.Rf.sln -v q -nologo
mkdir -p "$trabajo/buzon/new" "$trabajo/buzon/cur" "$trabajo/buzon/tmp" "$trabajo/registro"
/usr/bin/python3 tests/smtp.py 2525 "$trabajo/buzon" rf.avisos Clave.2026 & pids+=($!)
mono stubs/ServicioErrores/bin/Debug/net48/ServicioErrores.exe http://127.0.0.1:8731/ "$trabajo/registro" & pids+=($!)
mariadb-install-db --no-defaults --datadir="$trabajo/datos" --user=root --auth-root-authentication-method=normal >/dev/null
mariadbd --no-defaults --datadir="$trabajo/datos" --socket="$trabajo/mariadb.sock" --port=3307 --bind-address=127.0.0.1 --user=root --skip-log-bin >"$trabajo/mariadb.log" 2>&1 & pids+=($!)
for _ in $(seq 60); do [ -S "$trabajo/mariadb.sock" ] && break; sleep 0.5; done
mariadb --no-defaults -S "$trabajo/mariadb.sock" -u root -e "CREATE USER 'rf'@'127.0.0.1' IDENTIFIED BY 'rf'; GRANT ALL ON *.* TO 'rf'@'127.0.0.1'"
export DALRAZO_BUZON="$trabajo/buzon" DALRAZO_REGISTRO="$trabajo/registro"
xvfb-run -a -s "-screen 0 1024x768x24" dotnet test Dalrazo.Rf.sln --no-build "$@"
