#!/bin/sh
# Makes the EWF test images from raw files of known bytes (Debian: ewf-tools, python3).
set -e
cd "$(dirname "$0")"
python3 - <<'PY'
import random
r = random.Random(2)
noise = lambda n: bytes(r.getrandbits(8) for _ in range(n))
text = b"compressible text of the test image\n" * 15000
# 2 MiB + 5 sectors: several 1 MiB segments and a partial last chunk
open("disk.raw", "wb").write(noise(1536 * 1024) + text[:512 * 1024] + noise(5 * 512))
open("small.raw", "wb").write(noise(100 * 1024) + text[:3 * 512])
PY
rm -f disk.E0* small.E0*
ewfacquire -u -q -t disk -c deflate:fast -S 1MiB -C "Case 7" -D "Test disk" -e "Examiner A" -E "Ev 1" -N "Some notes" disk.raw
ewfacquire -u -q -t small -c none -C "Case 8" -D "Small disk" -e "Examiner B" -E "Ev 2" -N "No compression" small.raw
