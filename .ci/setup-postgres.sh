# PostgreSQL and SQLite for the database tests (sourced by .ci/run; idempotent, fast when ready).
# Installs Debian's postgresql and libsqlite3, starts the cluster on 127.0.0.1 and makes the test
# role planstart (password planstart, may create databases). The tests read PLANSTART_PG_HOST.
pg_need=()
for p in postgresql libsqlite3-0; do dpkg -s "$p" >/dev/null 2>&1 || pg_need+=("$p"); done
if [ ${#pg_need[@]} -gt 0 ]; then
  export DEBIAN_FRONTEND=noninteractive
  apt-get update -qq && apt-get install -y -qq --no-install-recommends "${pg_need[@]}" >/dev/null || return 1
fi
pg_version=$(ls /usr/lib/postgresql | sort -n | tail -n 1)
pg_ctlcluster "$pg_version" main status >/dev/null 2>&1 || pg_ctlcluster "$pg_version" main start || return 1
for i in $(seq 1 30); do pg_isready -q -h 127.0.0.1 && break; sleep 1; done
su postgres -c "psql -qtAc \"SELECT 1 FROM pg_roles WHERE rolname = 'planstart'\"" | grep -q 1 ||
  su postgres -c "psql -qc \"CREATE ROLE planstart LOGIN CREATEDB PASSWORD 'planstart'\"" >/dev/null || return 1
export PLANSTART_PG_HOST=127.0.0.1
