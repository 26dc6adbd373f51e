#!/usr/bin/env bash
# Starts the backend replacement and its blob storage (Azurite, from npm) in the background on free ports of
# 127.0.0.1, their data kept in <folder>, and prints "backend <url>" and "blob <url>". Each runs in its own process
# group, whose id is a line of <folder>/pids: stop them with kill -- -<id>.
# Usage: bash stubs/AzureBackend/start.sh <folder> [answers.json (weather and elevation data, see Program.cs)]
set -eu
here=$(cd "$(dirname "$0")" && pwd)
mkdir -p "$1/azurite"
state=$(cd "$1" && pwd)
answers=()
[ $# -lt 2 ] || answers=(--answers "$(cd "$(dirname "$2")" && pwd)/$(basename "$2")")

# Prints the address the log names after the given words, waiting for it up to 5 minutes while process $3 lives.
address() {
  for _ in $(seq 1500); do
    url=$(grep -oE "$2 *http://[0-9.:]+" "$1" | head -n 1 | grep -oE 'http://[0-9.:]+') && { echo "$url"; return 0; }
    kill -0 "$3" 2>/dev/null || break
    sleep 0.2
  done
  echo "start.sh: failed to start, $1 names no address:" >&2
  cat "$1" >&2
  return 1
}

trap 'while read -r group; do kill -- "-$group" 2>/dev/null; done <"$state/pids"' ERR
setsid npx --yes -p azurite@3.37.0 azurite-blob --blobHost 127.0.0.1 --blobPort 0 --location "$state/azurite" \
  --skipApiVersionCheck --disableTelemetry --silent >"$state/azurite.log" 2>&1 &
echo $! >"$state/pids"
blob=$(address "$state/azurite.log" "listens on" $!)/devstoreaccount1

setsid dotnet run --no-launch-profile --project "$here" -- --urls http://127.0.0.1:0 --data "$state/backend" \
  --blob "$blob" "${answers[@]}" >"$state/backend.log" 2>&1 &
echo $! >>"$state/pids"
backend=$(address "$state/backend.log" "Now listening on:" $!)

echo "backend $backend"
echo "blob $blob"
