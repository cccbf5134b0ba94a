/*
 * Buffers log messages in a concurrent queue and writes them to a daily file from a background
 * thread. Callers enqueue through the level methods. The first message opens the writer under a
 * lock and starts the thread. That thread dequeues, formats and writes each item, and when the
 * queue is empty it flushes and waits on the event. Dispose clears KeepWrite and signals, so the
 * thread drains the queue, closes the file and stops. After a write, if more than ten minutes have
 * passed since the last check, the file size is checked and an oversized file is deleted and
 * reopened.
 */
using System;
using System.IO;
using System.Collections.Concurrent;
using System.Threading;

namespace Weldalio.Tool;

public enum LogLevel
{
	Error,
	Warning,
	Info,
	Prompt,
	Debug,
	// The levels Voyager's loggers (059 LoggerAbility, Context/Logger) write under, the names the log line shows.
	ERROR,
	WARNING,
	DEBUG,
	INFO,
	TRACE,
}
public static class TelnoRex
{
	public static string LogFileName { get; set; } = "weldalio";
	private static string _logFilePath = "";
	public static string LocalFilePath
	{
		get
		{
			return _logFilePath;
		}
		// A missing directory is created, but any failure is swallowed and the path is still
		// stored. A bad path then only shows when init cannot open the file and messages are
		// dropped.
		set
		{
			try
			{
				if (!Directory.Exists(value))
				{
					Directory.CreateDirectory(value);
				}
			}
			catch { }
			_logFilePath = value;
		}
	}

	private static object _sync = new();
	/// <summary>
	/// Megabytes: DoClearLog compares the file length against MaxLogSize * 1024 * 1024, which is
	/// 104,857,600 bytes.
	/// </summary>
	private const int MaxLogSize = 100;
	private static ConcurrentQueue<LogItem> LogItems = new();
	/// <summary>
	/// Wakes the writer thread as soon as a message is queued or Dispose is called, instead of
	/// letting it wait out its one-second timeout.
	/// </summary>
	private static AutoResetEvent WriteEvent = new(false);

	private static volatile StreamWriter DefaultWriter = null;
	private static bool KeepWrite = true;
	#region Logger
	public static void Debug(string format) => Enquene(LogLevel.Debug, format);
	public static void Prompt(string format) => Enquene(LogLevel.Prompt, format);
	public static void Info(string format) => Enquene(LogLevel.Info, format);
	public static void Warning(string format) => Enquene(LogLevel.Warning, format);
	public static void Error(string format) => Enquene(LogLevel.Error, format);
	public static void Dispose()
	{
		KeepWrite = false;
		WriteEvent.Set();
	}
	#endregion
	#region LogPublic
	public static void Enquene(LogLevel level, string format)
	{
		// Enum.GetName turns the level into its name, so LogLevel.Warning is written as
		// "[Warning]".
		Enquene(Enum.GetName(typeof(LogLevel), level), format);
	}
	#endregion
	private static void Enquene(string type, string format)
	{
		// When init cannot open the file, the message is dropped rather than queued.
		if (DefaultWriter == null)
		{
			init();
			if (DefaultWriter == null) return;
		}
		LogItem item = new()
		{
			time = DateTime.Now.ToString("yy/MM/dd HH:mm:ss,fff"),
			type = type,
			format = format
		};
		LogItems.Enqueue(item);
		// The writer may have closed meanwhile; restart it so the message is written.
		if (DefaultWriter == null) init();
		WriteEvent.Set();
	}
	private static void init()
	{
		// This is a double-checked lock, so concurrent first callers open only one writer and
		// start only one thread.
		if (DefaultWriter == null)
		{
			lock (_sync)
			{
				if (DefaultWriter == null)
				{
					try
					{
						// One file per day, e.g. weldalio_20240101.log; the date is fixed when the
						// writer opens.
						LastLogPath = LocalFilePath + "\\" + LogFileName + "_" + DateTime.Now.ToString("yyyyMMdd") + ".log";
						DefaultWriter = new StreamWriter(LastLogPath, true);
					}
					catch { DefaultWriter = null; return; }
					new Thread(new ThreadStart(DoLog)) { IsBackground = true }.Start();
				}
			}
		}

	}
	private static void DoLog()
	{
		while (DefaultWriter != null)
		{
			if (LogItems.TryDequeue(out LogItem item))
			{
				if (item != null)
				{
					// Each line has the form "[time] - [type] - text".
					string log = "[" + item.time + "] - [" + item.type + "] - " + item.format;
					DefaultWriter.WriteLine(log);
					// True means DoClearLog has reopened the file and already started a fresh
					// thread through init, so this one must exit.
					if (DoClearLog()) return;
				}
			}
			else
			{
				DefaultWriter.Flush();
				if (KeepWrite)
				{
					// The one-second timeout makes the loop check the queue again even if no
					// signal arrives.
					_ = WriteEvent.WaitOne(1000);
				}
				else
				{
					// Queue is drained; closing sets DefaultWriter null, this thread returns, and
					// resets KeepWrite so a later message restarts logging.
					DefaultWriter.Close();
					DefaultWriter.Dispose();
					DefaultWriter = null;
					KeepWrite = true;
					// A message queued while closing starts a new writer thread; this one stops.
					Thread.MemoryBarrier();
					if (!LogItems.IsEmpty) init();
					return;
				}
			}

		}
	}
	private static DateTime LastClearLogTime = DateTime.Now;
	private static string LastLogPath = "";
	/// <summary>
	/// Returns true only after deleting and reopening the file. Under the limit, or on any
	/// exception, it returns false and restarts the ten-minute window.
	/// </summary>
	private static bool DoClearLog()
	{
		if (DefaultWriter == null) return false;
		TimeSpan t = DateTime.Now - LastClearLogTime;
		if (t.TotalMinutes > 10)
		{
			try
			{
				if (string.IsNullOrEmpty(LastLogPath) || !File.Exists(LastLogPath) || new FileInfo(LastLogPath).Length <= MaxLogSize * 1024 * 1024)
				{
					LastClearLogTime = DateTime.Now;
					return false;
				}
				//日志文件大小正常情况下够用1天（1天打印100M?没那么夸张）全天不重启系统的方法也不现实，故暂不考虑
				lock (_sync)
				{
					DefaultWriter.Flush();
					DefaultWriter.Close();
					DefaultWriter.Dispose();
					DefaultWriter = null;
					File.Delete(LastLogPath);
					LastClearLogTime = DateTime.Now;
					init();
					return true;
				}
			}
			catch (Exception) { LastClearLogTime = DateTime.Now; }
		}
		return false;
	}
}
