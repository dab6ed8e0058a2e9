#!/usr/bin/env bash
# Installs what the project needs to build and run on this machine: the 32-bit Mono runtime
# (unpacked into .mono32/, git-ignored), Mono's class libraries, the 32-bit libraries it links
# against and the 32-bit cross compiler for the native stand-in library. Safe to run again.
set -euo pipefail
top=$(cd "$(dirname "$0")/.." && pwd)
case "$(dpkg --print-architecture)" in
  amd64|i386) arch=i386; cc=gcc-i686-linux-gnu; libc=libc6-dev-i386-cross ;;
  arm64|armhf) arch=armhf; cc=gcc-arm-linux-gnueabihf; libc=libc6-dev-armhf-cross ;;
  *) echo "setup: no 32-bit recipe for $(dpkg --print-architecture)" >&2; exit 1 ;;
esac
mono="$top/.mono32"
if [ -x "$mono/usr/bin/mono-sgen" ] && command -v "${cc#gcc-}-gcc" >/dev/null && [ -d /usr/lib/mono/4.5 ]; then
  exit 0
fi
export DEBIAN_FRONTEND=noninteractive
dpkg --print-foreign-architectures | grep -qx "$arch" || dpkg --add-architecture "$arch"
apt-get update -qq
apt-get install -y -qq --no-install-recommends mono-devel "libc6:$arch" "zlib1g:$arch" \
  "libgssapi-krb5-2:$arch" "$cc" "$libc" >/dev/null
rm -rf "$mono" && mkdir -p "$mono/debs"
(cd "$mono/debs" && apt-get download -qq "mono-runtime-sgen:$arch" "mono-runtime-common:$arch")
for deb in "$mono"/debs/*.deb; do dpkg-deb -x "$deb" "$mono"; done
sed -i "s|\$mono_libdir|$mono/usr/lib|g" "$mono/etc/mono/config"
