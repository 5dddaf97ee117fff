#!/usr/bin/env bash
# The local Parse server the game talks to: parse-server (npm, this folder) on a private PostgreSQL cluster.
#   parse/server.sh start    installs what is missing (npm ci; PostgreSQL from Debian), starts both, waits until it answers
#   parse/server.sh stop     stops both by their PIDs and removes the cluster (its data goes with it)
#   parse/server.sh status   exit 0 when the server answers
# The app id, REST key and server URL come from the game's Assets/Json/NonSync/parse_data.json.txt.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
data="$here/../001_Assets/src/Assets/Json/NonSync/parse_data.json.txt"
state="${PARSE_STATE_DIR:-${TMPDIR:-/tmp}/rollingball-parse}"
pgport="${PARSE_PG_PORT:-5433}"
masterkey="${PARSE_MASTER_KEY:-rollingball-master-key}"

setting() { node -e 'const d = JSON.parse(require("fs").readFileSync(process.argv[1], "utf8")); console.log(d[process.argv[2]])' "$data" "$1"; }
appid="$(setting applicationId)"
restkey="$(setting restApiKey)"
url="$(setting serverURL)"
port="$(node -e 'console.log(new URL(process.argv[1]).port || 80)' "$url")"
mount="$(node -e 'console.log(new URL(process.argv[1]).pathname)' "$url")"

answers() { curl -sf -o /dev/null --max-time 2 "$url/health"; }

# runs a PostgreSQL tool as the postgres user when we are root (initdb and pg_ctl refuse root)
as_pg() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }

install() {
	[ -d "$here/node_modules/parse-server" ] || (cd "$here" && npm ci --no-audit --no-fund)
	pgbin="$(ls -d /usr/lib/postgresql/*/bin 2>/dev/null | sort -V | tail -1)"
	if [ -z "$pgbin" ]; then
		apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql
		pgbin="$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -1)"
	fi
}

stop() {
	if [ -f "$state/parse.pid" ]; then
		pid="$(cat "$state/parse.pid")"
		kill "$pid" 2>/dev/null && while kill -0 "$pid" 2>/dev/null; do sleep 0.1; done
	fi
	if [ -f "$state/pg/postmaster.pid" ]; then
		pid="$(head -1 "$state/pg/postmaster.pid")"
		kill -INT "$pid" 2>/dev/null && while kill -0 "$pid" 2>/dev/null; do sleep 0.1; done
	fi
	rm -rf "$state"
}

start() {
	if answers; then echo "Parse server already answers at $url"; return; fi
	install
	stop
	mkdir -m 700 -p "$state/pg"
	[ "$(id -u)" = 0 ] && chown -R postgres "$state"
	as_pg "$pgbin/initdb" -D "$state/pg" -A trust -U postgres --no-sync >"$state/initdb.log"
	as_pg "$pgbin/pg_ctl" -D "$state/pg" -l "$state/pg.log" -w \
		-o "-c listen_addresses=127.0.0.1 -p $pgport -k $state" start >/dev/null 9>&-
	(cd "$state" && exec setsid node "$here/node_modules/parse-server/bin/parse-server" \
		--appId "$appid" --restAPIKey "$restkey" --masterKey "$masterkey" \
		--databaseURI "postgres://postgres@127.0.0.1:$pgport/postgres" \
		--mountPath "$mount" --port "$port" --host 127.0.0.1 --serverURL "$url" --logsFolder "$state/logs" \
		--allowClientClassCreation true --enforcePrivateUsers false \
		</dev/null >"$state/parse.log" 2>&1 9>&-) &
	echo $! >"$state/parse.pid"
	for _ in $(seq 1 150); do
		if answers; then echo "Parse server answers at $url (logs in $state)"; return; fi
		kill -0 "$(cat "$state/parse.pid")" 2>/dev/null || break
		sleep 0.2
	done
	echo "Parse server did not start; its log:" >&2
	tail -20 "$state/parse.log" >&2
	stop
	exit 1
}

# one start or stop at a time (tests of several runs may ask at once); the servers do not keep the lock (9>&-)
exec 9>"${TMPDIR:-/tmp}/rollingball-parse.lock"
flock 9
case "${1:-}" in
	start) start ;;
	stop) stop; echo "Parse server stopped" ;;
	status) answers ;;
	*) echo "usage: $0 start|stop|status" >&2; exit 2 ;;
esac
