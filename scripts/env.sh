# Sourced by the scripts: installs what is missing, then sets how programs run on the 32-bit Mono.
top=$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)
bash "$top/scripts/setup.sh"
mono32="$top/.mono32"
out="$top/src/bin/Debug/net48"
export MONO_CFG_DIR="$mono32/etc"
export LD_LIBRARY_PATH="$mono32/usr/lib:$out"
mono="$mono32/usr/bin/mono-sgen"
