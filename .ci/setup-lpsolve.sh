# lp_solve for the optimization tests and examples: Debian's lp-solve (liblpsolve55.so under
# /usr/lib/lp_solve, copied beside the program by build/Optimization.props).
if ! dpkg -s lp-solve >/dev/null 2>&1; then
  echo "== apt-get install lp-solve"
  export DEBIAN_FRONTEND=noninteractive
  { apt-get update -qq && apt-get install -y -qq --no-install-recommends lp-solve >/dev/null; } || return 1
fi
