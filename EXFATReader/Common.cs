/*
 * Holds shared static state for an exFAT root directory start cluster: initially unset, defaulting
 * to cluster 2.
 */
namespace EXFATReader
{
	class Common
	{
		public Common()
		{
		}
		public static bool IsExFATRootDirectoryStartClusterSet ;
		public static long ExFATRootDirectoryStartCluster ;

		static Common()
		{
			Common.IsExFATRootDirectoryStartClusterSet = false;
			Common.ExFATRootDirectoryStartCluster = 2;
		}
	}
}
