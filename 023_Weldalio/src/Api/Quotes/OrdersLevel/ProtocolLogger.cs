/*
 * Adapts Microsoft.Extensions.Logging to the core protocol Logger. Each Log call formats its
 * message, builds a line from the StringTable.Text78 format, the level and T's type name, and
 * sends it to Logger.Output at a mapped core level.
 */
using Microsoft.Extensions.Logging;
using System;
using App.Text;
using CoreLogLevel = Weldalio.Core.Interfaces.LogLevel;
using Logger = Weldalio.Core.Protocols.Logger;

namespace Api.Quotes.OrdersLevel
{
	internal class ProtocolLogger<T> : ILogger<T>, ILogger
	{
		public IDisposable BeginScope<TState>(TState state)
		{
			return null;
		}

		/// <summary>
		/// Only Debug is reported enabled, and only while Logger.DebugLogLevel equals 4. Log itself
		/// never checks this.
		/// </summary>
		public bool IsEnabled(LogLevel logLevel)
		{
			if (logLevel == LogLevel.Debug)
			{
				if (Logger.DebugLogLevel == 4)
				{
					return true;
				}
			}

			return false;
		}

		public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception,
			Func<TState, Exception, string> formatter)
		{
			var msg = formatter(state, exception);
			var msgAll = string.Format(StringTable.Text78(), logLevel, (typeof(T)).Name, msg);

			Logger.Output(msgAll, FromMicrosoftLogLevel(logLevel), true);
		}

		/// <summary>
		/// Critical folds into Error, and Trace, None and any other value fall back to Info.
		/// </summary>
		private CoreLogLevel FromMicrosoftLogLevel(LogLevel pLogLevel)
		{
			switch (pLogLevel)
			{
				case LogLevel.Debug:
					return CoreLogLevel.Debug;
				case LogLevel.Information:
					return CoreLogLevel.Info;
				case LogLevel.Warning:
					return CoreLogLevel.Warning;
				case LogLevel.Error:
					return CoreLogLevel.Error;
				case LogLevel.Critical:
					return CoreLogLevel.Error;
				default:
					return CoreLogLevel.Info;
			}
		}
	}
}
