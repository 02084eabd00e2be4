using TORTEZA.FileSystemReader;
using System.Runtime.CompilerServices;
using TORTEZA.FileSystemItems;

namespace TORTEZA.EXFATReader
{
    /// <summary>
    /// Factory that hands out exFAT readers through the common reader factory interface; each call
    /// builds a new reader from the given parameters.
    /// </summary>
    internal class EXFATReaderFactory : IFileSystemReaderFactory
    {

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override IFileSystemReader CreateInstance(FileSystemReaderParams p_objFileSystemReaderParams)
		{
			IFileSystemReader objFileSystemReader = null;
			exFATReader objEXFATReader = null;
			objEXFATReader = new exFATReader(p_objFileSystemReaderParams);
			objFileSystemReader = objEXFATReader;
			return objFileSystemReader;
		}

	}
}
