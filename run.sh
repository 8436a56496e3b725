#!/usr/bin/env bash
# Starts Samurai Beatdown on the PSM SDK stand-in. Touch commands come on standard input (see README.md).
set -e
root="$(cd "$(dirname "$0")" && pwd)"

# The device's folders: /Application is the game's folder, /Documents its save folder
mkdir -p "$root/Documents"
ln -sfn "$root/src" /Application
ln -sfn "$root/Documents" /Documents

if ! build=$(dotnet build "$root/src/SamuraiBeatdown.csproj" -nologo -v q 2>&1); then
	echo "$build" >&2
	exit 1
fi
exec dotnet "$root/src/bin/Debug/net10.0/SamuraiBeatdown.dll"
