#!/usr/bin/env bash
# Start the game: builds, brings up the API and master stand-ins on loopback, runs the example, stops the stand-ins.
#   ./run.sh [zw001|cn|<channel settings file>] [--frames N] [--seconds S]   (default: zw001 --seconds 30)
# Settings: TG_CHANNEL_SETTINGS (used when no channel is given), TG_DATA_PATH (save folder, default
# data/<channel>/persistent), TG_BUILD_ROOT (build output root).
set -e
channel=${TG_CHANNEL_SETTINGS:-zw001}
if [ $# -gt 0 ] && [ "${1#--}" = "$1" ]; then channel=$1; shift; fi
[ $# -gt 0 ] || set -- --seconds 30
settings=$channel
[ -f "$settings" ] || settings=$(dirname "$0")/stubs/settings/channel-$channel.json
[ -f "$settings" ] || { echo "run.sh: no channel settings $settings" >&2; exit 2; }
settings=$(cd "$(dirname "$settings")" && pwd)/$(basename "$settings")
cd "$(dirname "$0")"
root=$PWD
name=$(basename "$settings" .json); name=${name#channel-}

projects="example/example.csproj stubs/GameApi/GameApi.csproj stubs/MasterServer/MasterServer.csproj"
for p in $projects; do out=$(dotnet build "$p" -nologo -v q 2>&1) || { echo "$out"; exit 1; }; done
dll() { dotnet msbuild "$1" -nologo -getProperty:TargetPath; }

# The API port from the channel settings (its addresses point at 127.0.0.1); the master reads them itself.
api=$(sed -n 's/.*"sAPISERVER_ADDRESS" *: *"\([^"]*\)".*/\1/p' "$settings")
api_port=${api##*:}
hosts=
for h in api.example gameapi.example cdkey.alvara.cn cdkey.coupon-service.example; do hosts="$hosts${hosts:+,}$h=127.0.0.1:$api_port"; done
export TG_HOST_REDIRECT=$hosts
export TG_CHANNEL_SETTINGS=$settings
export TG_DATA_PATH=${TG_DATA_PATH:-$root/data/$name/persistent}

pids=
stop() { for p in $pids; do kill "$p" 2>/dev/null || true; done; wait 2>/dev/null || true; }
trap stop EXIT
dotnet "$(dll stubs/GameApi/GameApi.csproj)" "$api_port" & pids="$pids $!"
TG_DATA_PATH=$root/data/$name/master dotnet "$(dll stubs/MasterServer/MasterServer.csproj)" & pids="$pids $!"
# Wait until the API answers (a plain GET, answered 404).
for i in $(seq 100); do (exec 3<>"/dev/tcp/127.0.0.1/$api_port" && printf 'GET / HTTP/1.0\r\n\r\n' >&3 && cat <&3) >/dev/null 2>&1 && break; sleep 0.2; done

set +e
dotnet "$(dll example/example.csproj)" "$@"
rc=$?
exit $rc
