/*
 * Maps the stock-warn store's three documents to text files under the application base directory,
 * in a folder named after the current user. Rules and results go in that user's StockWarn
 * subfolder, and read status goes one level up. Paths are recomputed on every call, so a change of
 * user takes effect on the next read or write. Reading a missing file returns an empty string.
 * Each write goes to a sibling .tmp file first, which then replaces or is moved over the target.
 */
using System;
using System.IO;
using Weldalio.Sdk.StockWarn.Storage;

namespace Weldalio.Sdk.StockWarn.Integration
{
	/// <summary>
	/// IWarnFiles 的磁盘实现。
	/// 本地规则/结果 → [BaseDir]/users/{curUser}/StockWarn/；云端已读状态 → [BaseDir]/users/{curUser}/。
	/// 写到 .tmp 后整体 replace 实现原子写（消除截断/写坏）。
	/// </summary>
	public sealed class DiskWarnFiles : IWarnFiles
	{
		private static string BaseDir => AppDomain.CurrentDomain.BaseDirectory;
		private static string LocalDir => Path.Combine(BaseDir, "users", Helpers.GetCurUserName(), "StockWarn");
		private static string CloudDir => Path.Combine(BaseDir, "users", Helpers.GetCurUserName());

		public string ReadRules() => Read(Path.Combine(LocalDir, "alertlist.txt"));
		public void WriteRules(string content) => WriteAtomic(Path.Combine(LocalDir, "alertlist.txt"), content);

		public string ReadResults() => Read(Path.Combine(LocalDir, "alertresultlist.txt"));
		public void WriteResults(string content) => WriteAtomic(Path.Combine(LocalDir, "alertresultlist.txt"), content);

		public string ReadReadStatus() => Read(Path.Combine(CloudDir, "cloudwarnresultdatalist.json"));
		public void WriteReadStatus(string content) => WriteAtomic(Path.Combine(CloudDir, "cloudwarnresultdatalist.json"), content);

		private static string Read(string path) => File.Exists(path) ? File.ReadAllText(path) : string.Empty;

		private static void WriteAtomic(string path, string content)
		{
			// Saving creates the folder the first time; reads never create it.
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			var tmp = path + ".tmp";
			// Every write gets a trailing newline; the JSON deserializer in LocalWarnStore accepts
			// trailing whitespace.
			File.WriteAllText(tmp, content + Environment.NewLine);
			// File.Replace needs an existing destination, so the first write falls back to
			// File.Move; passing null means no backup file is kept.
			if (File.Exists(path))
				File.Replace(tmp, path, null);
			else
				File.Move(tmp, path);
		}
	}
}
