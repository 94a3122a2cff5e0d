#!/usr/bin/env bash
# Builds the stand-ins in stubs/ into stubs/out/ (see README.md).
set -e
cd "$(dirname "$0")"
mkdir -p out
gcc -shared -fPIC -O2 -o out/libkernel32.so kernel32/kernel32.c
gcc -shared -fPIC -O2 -Wall -o out/libvisa32.so visa/visa.c -lpthread
dotnet build instrument/instrument.csproj -c Release -o out/instrument -nologo -v q
