#!/bin/sh
# Makes the NTFS test images (Debian: ntfs-3g, ntfs-3g-dev, gcc, ewf-tools, python3), without mounting.
# A file's bytes: byte i of a file with seed s is (i + i / 251 + s) & 255 (tests/NtfsReaderTests.cs knows it).
set -e
cd "$(dirname "$0")"
work=$(mktemp -d)
gcc -o "$work/ntfsops" ntfsops.c -lntfs-3g
make_file() { python3 -c "import sys; s, n = int(sys.argv[2]), int(sys.argv[3]); open(sys.argv[1], 'wb').write(bytes((i + i // 251 + s) & 255 for i in range(n)))" "$work/$1" "$2" "$3"; }
vol=$work/ntfs.raw
truncate -s 2M "$vol"
mkntfs -q -F -Q -c 1024 -L TESTNTFS "$vol"
put() { ntfscp -q "$vol" "$work/$1" "$2"; }
printf 'Small resident file\n' > "$work/small.txt"; put small.txt /small.txt
make_file several.bin 1 10000; put several.bin /several.bin
"$work/ntfsops" "$vol" mkdir /Docs
printf 'Text in Docs\n' > "$work/a.txt"; put a.txt /Docs/a.txt
make_file b.bin 2 3000; put b.bin /Docs/b.bin
"$work/ntfsops" "$vol" mkdir /Docs/Inner
printf 'Inner text\n' > "$work/c.txt"; put c.txt /Docs/Inner/c.txt
# A file in three data runs: it grows while other files take the clusters right after it.
: > "$work/empty"; put empty /frag.bin
"$work/ntfsops" "$vol" append /frag.bin 7 0 30000
make_file gap.bin 3 4096; put gap.bin /gap1.bin
"$work/ntfsops" "$vol" append /frag.bin 7 30000 70000
put gap.bin /gap2.bin
"$work/ntfsops" "$vol" append /frag.bin 7 70000 100000
printf 'Deleted text\n' > "$work/gone.txt"; put gone.txt /gone.txt
"$work/ntfsops" "$vol" mkdir /OldDir
"$work/ntfsops" "$vol" rm /gone.txt
"$work/ntfsops" "$vol" rm /OldDir
# part NAME MIB: the volume inside an MBR partition at 1 MiB.
part() {
  disk=$work/$1.raw
  truncate -s $(($2 + 1))M "$disk"
  python3 -c "import struct, sys; f = open(sys.argv[1], 'r+b'); f.seek(446); f.write(struct.pack('<B3sB3sII', 0, b'', 7, b'', 2048, int(sys.argv[2]) * 2048)); f.seek(510); f.write(b'\x55\xaa')" "$disk" $2
  dd if="$vol" of="$disk" bs=1M seek=1 conv=notrunc status=none
  rm -f $1.E01
  ewfacquire -u -q -t $1 -c deflate:fast "$disk" > /dev/null
}
part ntfs-part 2
rm -f ntfs.E01
ewfacquire -u -q -t ntfs -c deflate:fast "$vol" > /dev/null
# A fragmented MFT: it grows into the holes left among data, and /Late's record is in a later run.
vol=$work/frag.raw
truncate -s 4M "$vol"
mkntfs -q -F -Q -c 1024 "$vol"
head -c 16384 /dev/zero > "$work/16k"
i=0; while put 16k /g$i.bin 2> /dev/null; do i=$((i + 1)); done
j=0; while [ $j -lt $i ]; do "$work/ntfsops" "$vol" rm /g$j.bin; j=$((j + 2)); done
"$work/ntfsops" "$vol" mkdir /Many
k=0; while [ $k -lt 300 ]; do put small.txt /Many/f$k.txt; k=$((k + 1)); done
"$work/ntfsops" "$vol" mkdir /Late
printf 'Late text\n' > "$work/late.txt"; put late.txt /Late/late.txt
part ntfs-frag-part 4
rm -rf "$work"
