#!/usr/bin/env bash
# Starts the game: builds the Player (Unity player stand-in) and the game server's stand-in, starts the server on a
# free loopback port, points HTTP_PROXY at it and runs the Player with standard input passed through.
# Usage: bash stubs/start.sh            (type commands: click PATH, press PATH, send PATH METHOD [ARG], type PATH TEXT, wait S, dump, quit)
#        bash stubs/start.sh < commands.txt
#        NO_BUILD=1 skips the build (the last one is run)
#        bash stubs/start.sh --link 'http://app.gameserver.example/game/campaign?cid=c7&code=SPRING'   (the app opened from a link)
set -euo pipefail
cd "$(dirname "$0")/.."
blog=$(mktemp)
for p in stubs/GameServer/GameServer.csproj stubs/Player/Player.csproj; do
	[ -n "${NO_BUILD:-}" ] && break
	if ! dotnet build "$p" -nologo -v q >"$blog" 2>&1; then
		grep -E "error" "$blog" | sort -u | head -40 >&2
		echo "build failed: $p" >&2
		exit 1
	fi
done
port=$(( 20000 + RANDOM % 30000 ))
while (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do port=$(( 20000 + RANDOM % 30000 )); done
slog=${GAMESERVER_LOG:-$(mktemp -t gameserver.XXXXXX)}
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll "$port" >"$slog" 2>&1 &
srv=$!
trap 'kill "$srv" 2>/dev/null; wait "$srv" 2>/dev/null || true' EXIT
for _ in $(seq 300); do
	grep -q "GameServer listening on" "$slog" && break
	kill -0 "$srv" 2>/dev/null || { cat "$slog" >&2; echo "GameServer did not start" >&2; exit 1; }
	sleep 0.1
done
port=$(grep -o "listening on [0-9]*" "$slog" | head -1 | awk '{print $3}')
echo "GameServer on 127.0.0.1:$port (log: $slog)" >&2
export HTTP_PROXY="http://127.0.0.1:$port" http_proxy="http://127.0.0.1:$port" NO_PROXY="" no_proxy=""
# The server stand-in keeps accounts only while it runs, so each start begins with no saved account.
export PLAYER_DATA_DIR=${PLAYER_DATA_DIR:-$(mktemp -d)}
dotnet stubs/Player/bin/Debug/net10.0/Player.dll "$@"
