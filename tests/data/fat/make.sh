#!/bin/sh
# Makes the FAT16 and FAT32 test images (Debian: dosfstools, mtools, ewf-tools, python3), without mounting.
# A file's bytes: byte i of a file with seed s is (i + i / 251 + s) & 255 (tests/VolumeImage.cs knows it).
set -e
cd "$(dirname "$0")"
work=$(mktemp -d)
export MTOOLS_SKIP_CHECK=1
pattern() { python3 -c "import sys; s, n = int(sys.argv[2]), int(sys.argv[3]); open(sys.argv[1], 'wb').write(bytes((i + i // 251 + s) & 255 for i in range(n)))" "$work/$1" "$2" "$3"; }
# make NAME FATBITS SECTORS_PER_CLUSTER MIB
make() {
  vol=$work/$1.raw; cs=$(($3 * 512))
  truncate -s ${4}M "$vol"
  # No volume label: the read-only file is the root's first entry.
  mkfs.fat -F $2 -s $3 "$vol" > /dev/null
  printf 'Read-only text\n' > "$work/ro.txt"
  mcopy -i "$vol" "$work/ro.txt" ::/READONLY.TXT; mattrib -i "$vol" +r ::/READONLY.TXT
  # More root entries than one cluster holds: each long name takes several entries.
  i=0; while [ $i -lt 90 ]; do printf 'root %d\n' $i > "$work/r.txt"; mcopy -i "$vol" "$work/r.txt" "::/root file $i with a long name.txt"; i=$((i + 1)); done
  mmd -i "$vol" ::/Docs ::/Docs/Deep ::/Many
  printf 'Long named text\n' > "$work/l.txt"; mcopy -i "$vol" "$work/l.txt" "::/Docs/A long file name.txt"
  pattern inner.bin 4 $((cs + 100)); mcopy -i "$vol" "$work/inner.bin" ::/Docs/Deep/inner.bin
  # A folder whose entries span clusters.
  i=0; while [ $i -lt 100 ]; do printf 'many %d\n' $i > "$work/m.txt"; mcopy -i "$vol" "$work/m.txt" "::/Many/entry number $i.txt"; i=$((i + 1)); done
  # A fragmented file: X, Y, delete X, then a bigger Z takes X's clusters and more after Y.
  pattern x.bin 5 $((3 * cs - 100)); mcopy -i "$vol" "$work/x.bin" ::/X.BIN
  pattern y.bin 6 $((2 * cs - 50)); mcopy -i "$vol" "$work/y.bin" ::/Y.BIN
  mdel -i "$vol" ::/X.BIN
  # FAT32's FSInfo hint would send Z past Y: make the next free cluster unknown.
  [ $2 = 32 ] && python3 -c "import struct, sys; f = open(sys.argv[1], 'r+b'); f.seek(48); info = struct.unpack('<H', f.read(2))[0]; f.seek(info * 512 + 492); f.write(b'\xff' * 4)" "$vol"
  pattern z.bin 7 $((5 * cs - 300)); mcopy -i "$vol" "$work/z.bin" ::/frag.bin
  printf 'Deleted text\n' > "$work/g.txt"; mcopy -i "$vol" "$work/g.txt" ::/GONE.TXT; mdel -i "$vol" ::/GONE.TXT
  # The same volume inside an MBR partition at 1 MiB.
  disk=$work/$1-part.raw
  truncate -s $(($4 + 1))M "$disk"
  python3 -c "import struct, sys; f = open(sys.argv[1], 'r+b'); f.seek(446); f.write(struct.pack('<B3sB3sII', 0, b'', int(sys.argv[2], 16), b'', 2048, int(sys.argv[3]) * 2048)); f.seek(510); f.write(b'\x55\xaa')" "$disk" $5 $4
  dd if="$vol" of="$disk" bs=1M seek=1 conv=notrunc status=none
  rm -f $1.E01 $1-part.E01
  ewfacquire -u -q -t $1 -c deflate:fast "$vol" > /dev/null
  ewfacquire -u -q -t $1-part -c deflate:fast "$disk" > /dev/null
}
make fat16-4 16 4 9 06
make fat16-16 16 16 34 06
make fat32 32 1 34 0C
# FAT16 with 2040 folders.
vol=$work/fat16-dirs.raw
truncate -s 8M "$vol"
mkfs.fat -F 16 -s 1 "$vol" > /dev/null
p=0; while [ $p -lt 40 ]; do c=0; d=""; while [ $c -lt 50 ]; do d="$d ::/F$p/D$c"; c=$((c + 1)); done; mmd -i "$vol" ::/F$p $d; p=$((p + 1)); done
printf 'Deep text\n' > "$work/d.txt"; mcopy -i "$vol" "$work/d.txt" ::/F39/D49/deep.txt
rm -f fat16-dirs.E01
ewfacquire -u -q -t fat16-dirs -c deflate:fast "$vol" > /dev/null
rm -rf "$work"
