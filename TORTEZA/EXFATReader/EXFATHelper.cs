/*
 * Provides one shared helper that writes log4net entries: exception messages and stack traces as
 * errors, plain strings as debug lines.
 */
using System;
using log4net;

namespace TORTEZA.EXFATReader
{
	[Serializable]
	internal class EXFATHelper
    {
		private static log4net.ILog m_objLogFile;
		private static EXFATHelper m_objHelper;

		private EXFATHelper()
		{
			// The logger lives in a static field set only here, so LogError and LogDebug work only
			// after GetInstance has built the instance.
			m_objLogFile = LogManager.GetLogger("FAT16 Reader");
		}

		internal static EXFATHelper GetInstance()
		{
			if (m_objHelper == null)
				m_objHelper = new EXFATHelper();
			return m_objHelper;
		}

		internal void LogError(System.Exception ex)
		{
			m_objLogFile.Error(ex.Message);
			m_objLogFile.Error(ex.StackTrace);
		}

		internal void LogDebug(string p_strMessage)
		{
			m_objLogFile.Debug(p_strMessage);
		}
	}
}
