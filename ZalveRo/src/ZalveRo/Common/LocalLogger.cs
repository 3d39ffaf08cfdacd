/*
 * Appends entries to one log file per UTC day under the common application data folder, with a
 * static lock serialising writes inside the process. Every overload ends in Log(LogType, string),
 * which writes a header line with UTC and local time and the type, then the message and a blank
 * line, and drops any I/O failure.
 */
using System;
using System.IO;
using System.Text;

namespace ZalveRo.Common
{
	enum LogType
	{
		Message = 0,
		Warning,
		Error,
		Exception
	}

	class LocalLogger
	{
		static object locker = new object();
		/// <summary>
		/// Cached folder path, built and created on first use.
		/// </summary>
		static string logFolder = null;

		private static string GetFilename()
		{
			if (String.IsNullOrEmpty(logFolder))
			{
				logFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Constants.LOCAL_LOG_FOLDER);
				if (Directory.Exists(logFolder) == false)
					Directory.CreateDirectory(logFolder);
			}

			// The name comes from the UTC date, so a new file starts at UTC midnight rather than
			// local midnight.
			return Path.Combine(logFolder, String.Format("{0}.log", DateTime.UtcNow.ToString("yyyy-MM-dd")));
		}

		public static void Log(LogType lType, string msg)
		{
			try
			{
				StringBuilder sb = new StringBuilder();
				string comments = String.Format("[{0} / {1}] ------ {2}", 
					DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"),
					DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
					lType.ToString());

				sb.AppendLine(comments);
				sb.AppendLine(msg);
				sb.AppendLine();

				// GetFilename runs inside the lock, so the one-time folder setup is serialised
				// along with the append.
				lock (locker)
				{
					File.AppendAllText(GetFilename(), sb.ToString());
				}
			}
			catch {}
		}

		public static void Log(String msg, params object[] para)
		{
			Log(LogType.Message, msg, para);
		}

        public static void Log(LogType lType, String msg, params object[] para)
        {
            // A null template is ignored instead of being passed to string.Format.
            if (msg == null)
                return;

            Log(lType, string.Format(msg, para));
        }

		public static void Log(Exception e)
		{
			try
			{
				if (e == null)
					return;

				string message = string.Empty;
				// Walks the InnerException chain from the outermost exception inward, adding type,
				// message and stack trace for each.
				for (; e != null; e = e.InnerException)
				{
					message += String.Format("[{0}] {1}{2}{3}", e.GetType().ToString(),
												e.Message, Environment.NewLine, e.StackTrace);
				}

				Log(LogType.Exception, message);
			}
			catch { }
		}
	}
}
