/*
 * Reads and writes the text of the current user's stock-warning files, choosing a folder and file
 * name from WarnFileType. A single lazily created instance, guarded by double-checked locking,
 * fixes both folders from the application base directory and the user name at first use. Writes
 * create the folder if needed and replace the whole file; reads return an empty string when the
 * file is absent. Failures in either direction are reported to the APM centre and not rethrown.
 */
using Weldalio.Sdk.Apm;
using System;
using System.IO;

namespace Weldalio.Sdk.StockWarn
{
	/// <summary>
	/// WarnManager：预警管理类
	/// </summary>
	internal class WarnManager
    {
		/// <summary>
		/// 预警文件类型（用来区分所创建的各项预警文件）
		/// </summary>
		public enum WarnFileType
        {
			/// <summary>
			/// 预警条件列表
			/// </summary>
			AlertList,
			/// <summary>
			/// 已触发预警结果列表（本地化）
			/// </summary>
			AlertResultList,
			/// <summary>
			/// 云预警结果列表
			/// </summary>
			CloudWarnResultDataList
		}

		// 多线程实例化管理对象
		private static readonly object _lockObject = new object();
		/// <summary>
		/// Holds users/&lt;current user&gt;/StockWarn under the base directory, used for the alert
		/// list and local result files.
		/// </summary>
		private readonly string _localDir;
		/// <summary>
		/// Holds users/&lt;current user&gt; itself, used for the cloud result file.
		/// </summary>
		private readonly string _cloudDir;
		private static WarnManager _instance;
		private static readonly string _userDirName = "users";
		private static readonly string _txtExtension = ".txt";
		private static readonly string _jsonExtension = ".json";
		private static readonly string _stockWarnDirName = "StockWarn";

		/// <summary>
		/// 构造
		/// </summary>
		private WarnManager()
		{
			string curUser = Helpers.GetCurUserName();
			this._localDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _userDirName, curUser, _stockWarnDirName);
			this._cloudDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _userDirName, curUser);
		}

		/// <summary>
		/// 实例化对象
		/// </summary>
		public static WarnManager Instance
		{
			get
			{
				if (_instance == null)
				{
					lock (_lockObject)
					{
						// Checked again inside the lock so that two threads which both saw null
						// still create only one instance.
						if (_instance == null)
						{
							_instance = new WarnManager();
						}
					}
				}

				return _instance;
			}
		}

		/// <summary>
		/// 写入文件
		/// </summary>
		public void WriteJson(string text, WarnFileType fileType)
		{
			string filePath = string.Empty;
			try
            {
				switch (fileType)
				{
					case WarnFileType.AlertList:
					case WarnFileType.AlertResultList:
						if (!Directory.Exists(this._localDir))
						{
							Directory.CreateDirectory(this._localDir);
						}
						// The name is the lower-cased enum name plus .txt, so AlertResultList
						// becomes alertresultlist.txt.
						filePath = Path.Combine(this._localDir, fileType.ToString().ToLower() + _txtExtension);
						break;
					case WarnFileType.CloudWarnResultDataList:
						if (!Directory.Exists(this._cloudDir))
						{
							Directory.CreateDirectory(this._cloudDir);
						}
						filePath = Path.Combine(this._cloudDir, fileType.ToString().ToLower() + _jsonExtension);
						break;
				}
				// Any other enum value leaves filePath empty, so opening the stream throws and the
				// catch reports it.
				WriteFile(text, filePath);
			}
			catch (Exception e)
			{
				StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
				{
					WidgetName = "WarnManager",
					Business = "WriteJson"
				}, e);
			}
		}

		private static void WriteFile(string text, string filePath)
		{
			// FileMode.Create truncates an existing file, so each write replaces the previous
			// content. WriteLine adds a trailing newline after the text.
			using (FileStream fsw = new FileStream(filePath, FileMode.Create, FileAccess.Write))
			{
				using (StreamWriter sw = new StreamWriter(fsw))
				{
					sw.WriteLine(text);
				}
			}
		}

		/// <summary>
		/// 读取json文件
		/// </summary>
		/// <param name="fileType">json文件类型</param>
		public string ReadJson(WarnFileType fileType)
		{
			// Stays empty when the file is missing or reading fails, so callers get an empty
			// string rather than an exception.
			string result = string.Empty;
			string filePath = string.Empty;

			try
			{
				switch (fileType)
				{
					case WarnFileType.AlertList:
					case WarnFileType.AlertResultList:
						// Reading does not create the folder. A missing folder just means the file
						// is not found.
						filePath = Path.Combine(this._localDir, fileType.ToString().ToLower() + _txtExtension);
						break;
					case WarnFileType.CloudWarnResultDataList:
						filePath = Path.Combine(this._cloudDir, fileType.ToString() + _jsonExtension);
						break;
				}
				result = ReadFile(filePath);
			}
			catch (Exception e)
			{
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                {
                    WidgetName = "WarnManager",
                    Business = "ReadJson"
                }, e);
            }

			return result;
		}

		private static string ReadFile(string filePath)
		{
			string text = string.Empty;
			// An empty or missing path yields an empty string instead of an exception.
			if (System.IO.File.Exists(filePath))
			{
				using (FileStream fsr = new FileStream(filePath, FileMode.Open, FileAccess.Read))
				{
					using (StreamReader sr = new StreamReader(fsr))
					{
						text = sr.ReadToEnd();
					}
				}
			}

			return text;
		}
	}
}
