/* Makes and deletes folders and files on an NTFS volume file with libntfs-3g, without mounting:
   ntfsops VOLUME mkdir /path | rm /path | append /path seed from to
   append writes bytes from..to of the file's pattern (byte i is (i + i / 251 + seed) & 255). */
#include <stdio.h>
#include <string.h>
#include <sys/stat.h>
#include <ntfs-3g/volume.h>
#include <ntfs-3g/dir.h>
#include <ntfs-3g/unistr.h>
#include <ntfs-3g/attrib.h>
#include <stdlib.h>

int main(int argc, char **argv)
{
    char parent[512];
    ntfschar *name = NULL;
    strcpy(parent, argv[3]);
    char *slash = strrchr(parent, '/');
    *slash = 0;
    int len = ntfs_mbstoucs(slash + 1, &name);
    ntfs_volume *vol = ntfs_mount(argv[1], 0);
    ntfs_inode *dir = ntfs_pathname_to_inode(vol, NULL, *parent ? parent : "/");
    int failed;
    if (!strcmp(argv[2], "mkdir")) {
        ntfs_inode *ni = ntfs_create(dir, 0, name, len, S_IFDIR);
        failed = !ni || ntfs_inode_close(ni) || ntfs_inode_close(dir);
    } else if (!strcmp(argv[2], "append")) {
        ntfs_inode *ni = ntfs_pathname_to_inode(vol, NULL, argv[3]);
        ntfs_attr *na = ntfs_attr_open(ni, AT_DATA, AT_UNNAMED, 0);
        long seed = atol(argv[4]), from = atol(argv[5]), to = atol(argv[6]);
        unsigned char *bytes = malloc(to - from);
        for (long i = from; i < to; i++)
            bytes[i - from] = (i + i / 251 + seed) & 255;
        failed = ntfs_attr_pwrite(na, from, to - from, bytes) != to - from;
        ntfs_attr_close(na);
        failed |= ntfs_inode_close(ni) || ntfs_inode_close(dir);
    } else {
        ntfs_inode *ni = ntfs_pathname_to_inode(vol, NULL, argv[3]);
        failed = !ni || ntfs_delete(vol, argv[3], ni, dir, name, len);
    }
    return ntfs_umount(vol, 0) || failed;
}
