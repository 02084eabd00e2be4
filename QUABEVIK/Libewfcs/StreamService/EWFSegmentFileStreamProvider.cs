using System;
using System.Collections.Generic;
using System.IO;

namespace QUABEVIK.Libewfcs.StreamService
{
    // Opens the segment files of an image on disk: x.E01, x.E02 … x.E99, x.EAA … x.EZZ, x.FAA …
    public class EWFSegmentFileStreamProvider : IEWFSegmentStreamProvider
    {
        private readonly Dictionary<string, Stream> streams = new Dictionary<string, Stream>();

        public bool IsValidFirstSegmentName(string segmentName)
        {
            return Path.GetExtension(segmentName).Equals(".E01", StringComparison.OrdinalIgnoreCase);
        }

        public string GetNextSegmentName(string segmentName)
        {
            char[] extension = segmentName.Substring(segmentName.Length - 3).ToCharArray();
            if (char.IsDigit(extension[1]))
            {
                int number = int.Parse(new string(extension, 1, 2)) + 1;
                string next = number < 100 ? number.ToString("00") : "AA";
                extension[1] = next[0];
                extension[2] = next[1];
            }
            else
            {
                for (int index = 2; index >= 0; index--)
                {
                    if (extension[index] != 'Z')
                    {
                        extension[index]++;
                        break;
                    }
                    extension[index] = 'A';
                }
            }
            return segmentName.Substring(0, segmentName.Length - 3) + new string(extension);
        }

        public Stream GetStream(string segmentName)
        {
            Stream stream;
            if (!streams.TryGetValue(segmentName, out stream))
            {
                stream = new FileStream(segmentName, FileMode.Open, FileAccess.Read, FileShare.Read);
                streams.Add(segmentName, stream);
            }
            return stream;
        }

        public void Close()
        {
            foreach (Stream stream in streams.Values)
            {
                stream.Close();
            }
            streams.Clear();
        }
    }
}
