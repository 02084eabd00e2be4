/*
 * Opens the E01 image named by the first argument and prints its partitions, then scans it with
 * handlers that print each folder and file and keep the file whose name equals the second
 * argument. After the scan, that file is read whole and printed as UTF-8 text.
 */
using System;
using System.Text;
using TORTEZA.E01Reader;
using TORTEZA.FileSystemItems;
using TORTEZA.FileSystemReader;

namespace Example
{
    /// <summary>
    /// Opens an E01 image, lists its partitions, scans it and prints one file:
    /// Example.exe IMAGE.E01 [FILE NAME]
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            E01Reader reader = new E01Reader(new FileSystemReaderParams { DriveFilePath = args[0] });
            // A null partition list falls back to an empty array, so nothing is printed.
            foreach (PartitionInfo partition in reader.GetPartitions() ?? new PartitionInfo[0])
                Console.WriteLine("partition {0} at {1}, {2}", partition.PartitionLabel, partition.Offset, partition.FileSystemType);

            // Set by the file handler during Scan; when several files share the name, the last one
            // found is kept.
            SysFile chosen = null;
            reader.eFolderFound += folder => Console.WriteLine("folder {0}", folder.FolderPath);
            reader.eFileFound += file =>
            {
                Console.WriteLine("file   {0}\\{1} ({2} bytes)", file.FolderPath, file.Name, file.ActualSize);
                if (args.Length > 1 && file.Name == args[1])
                    chosen = file;
            };
            reader.Scan(new FSReaderScanParams { ScanFilter = new SCAN_FILTER { ALL = true } });

            if (chosen != null)
            {
                byte[] buffer;
                // Only the returned count of bytes is decoded below.
                int read = reader.Read(chosen.FileID, out buffer, 0, (int)chosen.ActualSize);
                Console.WriteLine("{0}:", chosen.Name);
                Console.WriteLine(Encoding.UTF8.GetString(buffer, 0, read));
            }
        }
    }
}
