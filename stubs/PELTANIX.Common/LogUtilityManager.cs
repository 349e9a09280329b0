// Stand-in for the maker's PELTANIX.Common.Logging.LogUtilityManager, which is not served: it writes
// each error as one line to standard error, naming the logger, the message or exception and the
// properties.
using System;
using System.Linq;
using System.Collections.Generic;

namespace PELTANIX.Common.Logging
{
	#region LogUtilityManager CLASS
	/// <summary>
	/// Writes errors to standard error, one line each.
	/// </summary>
	public static class LogUtilityManager
	{
		/// <summary>
		/// Writes an error message for a logger.
		/// </summary>
		public static void Error(string message, string loggerName)
		{
			WriteLine(loggerName, message);
		}

		/// <summary>
		/// Writes an exception for a logger, with its properties.
		/// </summary>
		public static void Error(Exception ex, string loggerName, Dictionary<string, object> properties)
		{
			string strProperties = string.Join(", ", (properties ?? new Dictionary<string, object>()).Select(item => item.Key + "=" + item.Value));
			WriteLine(loggerName, ex + " {" + strProperties + "}");
		}

		private static void WriteLine(string loggerName, string text)
		{
			// Line breaks inside the text are flattened so that each error stays one line.
			Console.Error.WriteLine("ERROR [" + loggerName + "] " + text.Replace(Environment.NewLine, " | ").Replace("\n", " | "));
		}
	}
	#endregion
}
