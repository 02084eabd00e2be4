#!/usr/bin/env python3
"""Writes the test tree into a fresh exFAT volume file made by mkfs.exfat, without mounting:
directory entry sets (file 0x85, stream extension 0xC0, names 0xC1) with their checksums and
name hashes, the FAT, the allocation bitmap and the data. A file's bytes: byte i of a file with
seed s is (i + i / 251 + s) & 255 (tests/VolumeImage.cs knows it)."""
import struct
import sys

vol = bytearray(open(sys.argv[1], 'rb').read())
fat_offset, fat_length, heap, count, root = struct.unpack_from('<IIIII', vol, 80)
bps = 1 << vol[108]
cluster = bps << vol[109]
TIME = (46 << 25) | (5 << 21) | (17 << 16) | (10 << 11) | (30 << 5) | 4  # 2026-05-17 10:30:08


def offset(c):
    return heap * bps + (c - 2) * cluster


def fat(c, value=None):
    if value is not None:
        struct.pack_into('<I', vol, fat_offset * bps + 4 * c, value)
    return struct.unpack_from('<I', vol, fat_offset * bps + 4 * c)[0]


# The allocation bitmap: the root's 0x81 entry names its first cluster.
bitmap = next(offset(struct.unpack_from('<I', vol, offset(root) + i + 20)[0])
              for i in range(0, cluster, 32) if vol[offset(root) + i] == 0x81)


def used(c):
    return vol[bitmap + (c - 2) // 8] >> ((c - 2) % 8) & 1


def allocate(n, gap=0):
    """n free clusters, taking one and skipping gap clusters between them."""
    found, c = [], 2
    while len(found) < n:
        if not used(c) and not (found and gap and c - found[-1] <= gap):
            found.append(c)
        c += 1
    for c in found:
        vol[bitmap + (c - 2) // 8] |= 1 << ((c - 2) % 8)
    return found


def chain(clusters):
    for a, b in zip(clusters, clusters[1:] + [0xFFFFFFFF]):
        fat(a, b)


def pattern(seed, size):
    return bytes((i + i // 251 + seed) & 255 for i in range(size))


class Directory:
    def __init__(self, clusters, fat_chained):
        self.clusters, self.fat_chained, self.used = clusters, fat_chained, 0

    def slot(self):
        """The offset of the next free entry; a FAT-chained directory grows by a cluster."""
        if self.used == len(self.clusters) * cluster // 32:
            self.clusters += allocate(1)
            chain(self.clusters)
        at = offset(self.clusters[self.used * 32 // cluster]) + self.used * 32 % cluster
        self.used += 1
        return at


def add(directory, name, data=b'', folder=None, contiguous=True, deleted=False, gap=2):
    """Writes one entry set; a folder gets its clusters, contiguous and marked NoFatChain."""
    units = name.encode('utf-16-le')
    parts = [units[i:i + 30] for i in range(0, len(units), 30)]
    size = folder * cluster if folder else len(data)
    clusters = allocate(-(-size // cluster), 0 if contiguous else gap) if size else []
    if clusters and not contiguous:
        chain(clusters)
    for i, c in enumerate(clusters):
        vol[offset(c):offset(c) + cluster] = (data[i * cluster:(i + 1) * cluster]).ljust(cluster, b'\0')
    name_hash = 0
    for b in name.upper().encode('utf-16-le'):
        name_hash = ((name_hash >> 1) | (name_hash << 15 & 0x8000)) + b & 0xFFFF
    entries = [struct.pack('<BBHHHIIIBBBBB7x', 0x85, 1 + len(parts), 0, 0x10 if folder else 0x20, 0,
                           TIME, TIME, TIME, 0, 0, 0, 0, 0),
               struct.pack('<BBBBHHQIIQ', 0xC0, 1 | (2 if contiguous and clusters else 0), 0, len(name),
                           name_hash, 0, size, 0, clusters[0] if clusters else 0, size)]
    entries += [struct.pack('<BB30s', 0xC1, 0, part) for part in parts]
    raw = bytearray(b''.join(entries))
    checksum = 0
    for i, b in enumerate(raw):
        if i not in (2, 3):
            checksum = ((checksum >> 1) | (checksum << 15 & 0x8000)) + b & 0xFFFF
    struct.pack_into('<H', raw, 2, checksum)
    for i in range(0, len(raw), 32):
        at = directory.slot()
        vol[at:at + 32] = raw[i:i + 32]
        if deleted:
            vol[at] &= 0x7F
    return Directory(clusters, False) if folder else None


top = Directory([root], True)
while vol[top.slot()] != 0:
    pass
top.used -= 1
add(top, 'hello.txt', b'Hello from exFAT\n')
add(top, 'A long file name that takes three name entries.txt', b'Long named text\n')
add(top, 'empty.txt')
add(top, 'contig.bin', pattern(5, 3 * cluster + 100))
add(top, 'frag.bin', pattern(7, 4 * cluster - 50), contiguous=False)
add(top, 'gone.txt', b'Deleted text\n', deleted=True)
sub = add(top, 'Sub', folder=1)
add(sub, 'inner.bin', pattern(4, cluster + 10))
deeper = add(sub, 'Deeper', folder=1)
add(deeper, 'deep.txt', b'Two levels down\n')
# A folder whose entries fill its first cluster and go on in the second.
many = add(top, 'Many', folder=2)
for i in range(cluster // 96 + 2):
    add(many, 'many %d.txt' % i, b'many %d\n' % i)
open(sys.argv[1], 'wb').write(vol)
