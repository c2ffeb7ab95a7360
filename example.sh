#!/bin/bash
# Builds, starts the stub account server on 127.0.0.1, runs the example with the given command
# and stops the server. Usage: ./example.sh alipay|lenovo|microsoft <command> [argument]
set -e
cd "$(dirname "$0")"
dotnet build example -v q -nologo >/dev/null
PORT=${PORT:-8765}
python3 stubs/account_server.py "$PORT" 2>/dev/null &
SERVER=$!
trap 'kill $SERVER' EXIT
sleep 1
export LYSDK_STATE_FILE=${LYSDK_STATE_FILE:-/tmp/lysdk-state} LYSDK_TOKEN=${LYSDK_TOKEN:-lenovo-bob-token}
mono example/bin/Debug/net48/Example.exe "http://127.0.0.1:$PORT/" "$@"
