#!/bin/sh
# Makes the exFAT test images (Debian: exfatprogs, ewf-tools, python3), without mounting.
set -e
cd "$(dirname "$0")"
work=$(mktemp -d)
# make NAME CLUSTER_SIZE
make() {
  vol=$work/$1.raw
  truncate -s 4M "$vol"
  mkfs.exfat -c $2 -b 4096 -L TESTEXFAT "$vol" > /dev/null
  python3 write.py "$vol"
  # The same volume inside an MBR partition at 1 MiB.
  disk=$work/$1-part.raw
  truncate -s 5M "$disk"
  python3 -c "import struct, sys; f = open(sys.argv[1], 'r+b'); f.seek(446); f.write(struct.pack('<B3sB3sII', 0, b'', 7, b'', 2048, 8192)); f.seek(510); f.write(b'\x55\xaa')" "$disk"
  dd if="$vol" of="$disk" bs=1M seek=1 conv=notrunc status=none
  rm -f $1.E01 $1-part.E01
  ewfacquire -u -q -t $1 -c deflate:fast "$vol" > /dev/null
  ewfacquire -u -q -t $1-part -c deflate:fast "$disk" > /dev/null
}
make exfat-4k 4K
make exfat-512 512
rm -rf "$work"
