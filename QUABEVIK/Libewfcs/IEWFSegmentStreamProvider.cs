using System.IO;

namespace QUABEVIK.Libewfcs
{
    public interface IEWFSegmentStreamProvider
    {
        bool IsValidFirstSegmentName(string segmentName);

        string GetNextSegmentName(string segmentName);

        // The stream stays open and is reused; callers seek and read it and never dispose it.
        Stream GetStream(string segmentName);

        void Close();
    }
}
