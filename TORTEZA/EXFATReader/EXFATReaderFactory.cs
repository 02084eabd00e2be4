/*
 * Plugs exFAT reading into the generic reader factory, passing the caller's parameters unchanged
 * to exFATReader.
 */
using TORTEZA.FileSystemReader;
using TORTEZA.FileSystemItems;

namespace TORTEZA.EXFATReader
{
    internal class EXFATReaderFactory : IFileSystemReaderFactory
    {

		public override IFileSystemReader CreateInstance(FileSystemReaderParams p_objFileSystemReaderParams)
		{
			return new exFATReader(p_objFileSystemReaderParams);
		}

	}
}
