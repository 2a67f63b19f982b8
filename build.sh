#!/usr/bin/env bash
# Build, test and run the library in a 32-bit Mono process (armhf on arm64, i386 on amd64).
# Usage: bash build.sh test | bash build.sh start
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$PWD
R=$ROOT/.runtime
PORT=18080

case "$(dpkg --print-architecture)" in
  arm64) A32=armhf; CCPKG=gcc-arm-linux-gnueabihf; CC32=arm-linux-gnueabihf-gcc ;;
  amd64) A32=i386; CCPKG=gcc-i686-linux-gnu; CC32=i686-linux-gnu-gcc ;;
  *) echo "unsupported machine: $(dpkg --print-architecture)" >&2; exit 1 ;;
esac
NATIVE="mono-devel libmono-system-windows-forms4.0-cil xvfb xauth fonts-dejavu-core $CCPKG libc6-dev-$A32-cross"
LIBS32="libc6 libgcc-s1 zlib1g libgssapi-krb5-2 libcairo2 libexif12 libfontconfig1 libgif7 libglib2.0-0
  libharfbuzz0b libjpeg62-turbo libpango-1.0-0 libpangocairo-1.0-0 libpng16-16 libtiff6 libx11-6"

installed() { dpkg-query -W -f='${Status}' "$1" 2>/dev/null | grep -q 'ok installed'; }

setup() {
  dpkg --print-foreign-architectures | grep -qx "$A32" || dpkg --add-architecture "$A32"
  local missing="" p
  for p in $NATIVE; do installed "$p" || missing="$missing $p"; done
  for p in $LIBS32; do installed "$p:$A32" || missing="$missing $p:$A32"; done
  if [ -n "$missing" ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y --no-install-recommends $missing
  fi
  # The 32-bit Mono runtime and libgdiplus are unpacked, never installed (PLATFORM.md step 4).
  if [ ! -x "$R/usr/bin/mono-sgen" ]; then
    local debs
    debs=$(mktemp -d)
    (cd "$debs" && apt-get download "mono-runtime-sgen:$A32" "mono-runtime-common:$A32" "libgdiplus:$A32") ||
      (apt-get update && cd "$debs" && apt-get download "mono-runtime-sgen:$A32" "mono-runtime-common:$A32" "libgdiplus:$A32")
    mkdir -p "$R"
    for d in "$debs"/*.deb; do dpkg -x "$d" "$R"; done
    rm -rf "$debs"
  fi
  sed "s|\$mono_libdir|$R/usr/lib|g" "$R/etc/mono/config" > "$R/config"
}

# The 32-bit Mono: "${MONO32[@]}" program.exe args...
MONO32=(env LD_LIBRARY_PATH="$R/usr/lib" "$R/usr/bin/mono-sgen" --config "$R/config")
mono32x() { xvfb-run -a "${MONO32[@]}" "$@"; } # the same under a virtual X display

build() {
  mkdir -p stubs/native/bin
  "$CC32" -shared -fPIC -O2 -o stubs/native/bin/libhoststub.so stubs/native/hoststub.c
  local p
  for p in src/StationCore.csproj stubs/StationService/StationService.csproj tests/Tests.csproj example/Example.csproj; do
    dotnet build -c Release "$p"
  done
  for p in src tests example; do cp stubs/native/bin/libhoststub.so "$p/bin/Release/net48/"; done
}

run_tests() {
  local runner out status=0 line n e f s
  runner=${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
  out=$(mktemp)
  # The tests host the station-service stand-in in-process on $PORT.
  export http_proxy=http://127.0.0.1:$PORT no_proxy=
  mono32x "$runner" tests/bin/Release/net48/Tests.dll -noshadow 2>&1 | tee "$out" || status=$?
  line=$(grep -oE 'Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+' "$out" | tail -n 1 || true)
  rm -f "$out"
  if [ -z "$line" ]; then echo "no test summary from the runner" >&2; exit 1; fi
  read -r n e f s <<< "$(echo "$line" | grep -oE '[0-9]+' | tr '\n' ' ')"
  echo "$((n - e - f - s)) passed, $((e + f)) failed"
  [ "$status" -eq 0 ] && [ $((e + f)) -eq 0 ]
}

start() {
  local i
  data=$(mktemp -d)
  "${MONO32[@]}" stubs/StationService/bin/Release/net48/StationService.exe "$PORT" "$data" &
  svc=$!
  trap 'kill "$svc" 2>/dev/null || true; rm -rf "$data"' EXIT
  for i in $(seq 100); do
    (: < "/dev/tcp/127.0.0.1/$PORT") 2>/dev/null && break
    kill -0 "$svc" 2>/dev/null || { echo "the station-service stand-in did not start" >&2; exit 1; }
    sleep 0.2
  done
  export http_proxy=http://127.0.0.1:$PORT no_proxy=
  timeout -k 5 60 xvfb-run -a "${MONO32[@]}" example/bin/Release/net48/Example.exe
}

case "${1:-}" in
  test) setup; build; run_tests ;;
  start) setup; build; start ;;
  *) echo "usage: bash build.sh test|start" >&2; exit 2 ;;
esac
