#!/bin/sh
# Makes the disk images of the E01Reader tests from the reader tests' volumes (Debian: ewf-tools, ntfs-3g, python3).
set -e
cd "$(dirname "$0")"
work=$(mktemp -d)
for v in ../ntfs/ntfs ../fat/fat16-4 ../fat/fat32 ../exfat/exfat-4k; do
  ewfexport -u -q -f raw -t "$work/$(basename $v)" $v.E01 > /dev/null 2>&1
done
# The third logical's copy of the NTFS volume loses the MFT record of Docs/Inner, so c.txt is an orphan.
inner=$(ntfsls -i -p /Docs "$work/ntfs.raw" | awk '$2 == "Inner" { print $1 }')
python3 - "$work" "$inner" <<'PY'
import random, struct, sys, zlib
work = sys.argv[1]
vol = lambda name: open('%s/%s.raw' % (work, name), 'rb').read()
def entry(kind, start, sectors):
    return struct.pack('<B3sB3sII', 0, b'', kind, b'', start, sectors)
def table(entries, code=b''):
    return (code.ljust(446, b'\0') + b''.join(entries)).ljust(510, b'\0') + b'\x55\xaa'
def disk(name, size, parts):
    image = bytearray(size * 512)
    for lba, data in parts:
        image[lba * 512:lba * 512 + len(data)] = data
    open('%s/%s.raw' % (work, name), 'wb').write(image)

# MBR: NTFS, FAT16, and an extended partition holding FAT32, exFAT and NTFS; 1.5 MiB of noise between.
ext, ebr2, ebr3 = 27648, 27648 + 73728, 27648 + 73728 + 10240
code = b'\xeb\xfe' + b'Missing operating system'
disk('mbr', ebr3 + 6144, [
    (0, table([entry(0x07, 2048, 4096), entry(0x06, 6144, 18432), entry(0x05, ext, ebr3 + 6144 - ext)], code)),
    (2048, vol('ntfs')), (6144, vol('fat16-4')),
    (24576, random.Random(3).getrandbits(8 * 1536 * 1024).to_bytes(1536 * 1024, 'little')),
    (ext, table([entry(0x0C, 2048, 69632), entry(0x05, 73728, 10240)])), (ext + 2048, vol('fat32')),
    (ebr2, table([entry(0x07, 2048, 8192), entry(0x05, ebr3 - ext, 6144)])), (ebr2 + 2048, vol('exfat-4k')),
    (ebr3, table([entry(0x07, 2048, 4096)])), (ebr3 + 2048, vol('ntfs')),
    (ebr3 + 2048 + struct.unpack_from('<Q', vol('ntfs'), 48)[0] * 2 + int(sys.argv[2]) * 2, bytes(1024))])

# A first partition that no reader handles, then NTFS.
disk('linux-first', 8192, [(0, table([entry(0x83, 2048, 2048), entry(0x07, 4096, 4096)])),
                           (2048, b'not a file system' * 100), (4096, vol('ntfs'))])

# GPT: NTFS and FAT32.
size = 77824
parts = [(2048, 6143, 'ntfs'), (6144, 75775, 'fat32')]
basic = bytes.fromhex('a2a0d0ebe5b9334487c068b6b72699c7')
entries = b''.join(basic + random.Random(i).getrandbits(128).to_bytes(16, 'little') + struct.pack('<QQQ', a, b, 0)
                   + name.encode('utf-16-le').ljust(72, b'\0') for i, (a, b, name) in enumerate(parts)).ljust(128 * 128, b'\0')
def header(me, other, table_lba):
    h = struct.pack('<8sIIIIQQQQ16sQIII', b'EFI PART', 0x10000, 92, 0, 0, me, other, 34, size - 34,
                    random.Random(9).getrandbits(128).to_bytes(16, 'little'), table_lba, 128, 128, zlib.crc32(entries))
    return (h[:16] + struct.pack('<I', zlib.crc32(h)) + h[20:]).ljust(512, b'\0')
disk('gpt', size, [(0, table([entry(0xEE, 1, size - 1)])), (1, header(1, size - 1, 2)), (2, entries),
                   (size - 33, entries), (size - 1, header(size - 1, 1, size - 33))]
     + [(a, vol(name)) for a, b, name in parts])
PY
rm -f mbr.E0* linux-first.E01 gpt.E01
ewfacquire -u -q -t mbr -c deflate:fast -S 1MiB "$work/mbr.raw" > /dev/null
ewfacquire -u -q -t linux-first -c deflate:fast "$work/linux-first.raw" > /dev/null
ewfacquire -u -q -t gpt -c deflate:fast "$work/gpt.raw" > /dev/null
rm -rf "$work"
