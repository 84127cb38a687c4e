#!/usr/bin/env bash
# Starts Find WelriZo in the text-mode iOS simulator (stubs/MonoTouch): builds if needed, starts the backend
# stand-in (stubs/WelriZoServer) on a free 127.0.0.1 port, and runs the app with all its HTTP sent there.
# Commands are read from standard input, one a line: ./run.sh < commands.txt works as well as typing.
# Stored settings (the signed-in user, tutorials) live in $WELRIZO_DATA (default: .simulator/ here).
set -e
cd "$(dirname "$0")"
dotnet build WelriZo.sln -nologo -v q -clp:ErrorsOnly >&2
export WELRIZO_DATA="${WELRIZO_DATA:-$PWD/.simulator}"
# The backend stand-in's certificate, which the iOS stand-in trusts (a server started by hand is given the same).
export WELRIZO_SERVER_CERT="${WELRIZO_SERVER_CERT:-$WELRIZO_DATA/server.cer}"
mkdir -p "$WELRIZO_DATA"
# WELRIZO_SERVER_PORT: use a backend stand-in already running on that 127.0.0.1 port (e.g. one given data first).
PORT="$WELRIZO_SERVER_PORT"
if [ -z "$PORT" ]; then
	PORT=$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
	dotnet stubs/WelriZoServer/bin/Debug/net10.0/WelriZoServer.dll --port "$PORT" --quiet >&2 &
	SERVER=$!
	trap 'kill $SERVER 2>/dev/null' EXIT
	until python3 -c "import socket; socket.create_connection(('127.0.0.1', $PORT))" 2>/dev/null; do kill -0 $SERVER || exit 1; sleep 0.2; done
fi
http_proxy="http://127.0.0.1:$PORT" HTTP_PROXY="http://127.0.0.1:$PORT" https_proxy="http://127.0.0.1:$PORT" HTTPS_PROXY="http://127.0.0.1:$PORT" \
	no_proxy= NO_PROXY= \
	dotnet src/WelriZo.iOS/bin/Debug/net10.0/WelriZo.iOS.dll "$@"
