/*
 * Locates one client program's watch-list files and parses them into per-account security lists.
 * The constructor gives the finder its trimmed regex pattern. GetUsersSecurities then asks the
 * finder for the program name and files, passes the paths to the async parser, and by default
 * keeps only the guest and current-user accounts.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Product.B2B
{
	public enum ImportOption {
		/// <summary>
		/// 只导入当前登录热一客户端帐号和游客的数据
    /// </summary>		
		OnlyImportCurrentUserAndGuest,
		/// <summary>
		/// 导入所有帐号自选股
    /// </summary>
		ImportAllUsers,
	}

	public abstract class WatchListFilesFinderBase
	{
		public abstract string ProgramNameRegexPattern { get; set; }
		/// <summary>
		/// Gets the program name watch list files pair item.
    /// </summary>
		/// <returns>Program name watch list files pair item.</returns>
		public abstract KeyValuePair<string, List<FileInfo>> GetProgramNameWatchListFilesPair();
	}

	/// <summary>
	/// SecurityImportServer
	/// </summary>
	public class SecurityImportServer
	{
		/// <summary>
		/// 自选股解析器
    /// </summary>
		IAsyncWatchListParser WatchListParser { get; }

		/// <summary>
		/// 文件查找器
		/// </summary>
		WatchListFilesFinderBase WatchListFilesFinder { get; }

		/// <summary>
		/// 访问选项
		/// </summary>
		ImportOption Option { get; }

		/// <summary>
		/// ctor
    /// </summary>
		public SecurityImportServer(string programNameRegexPattern,
			WatchListFilesFinderBase watchListFilesFinderBase,
			IAsyncWatchListParser watchListParser,
			ImportOption option = ImportOption.OnlyImportCurrentUserAndGuest)
		{
			Option = option;
			// Requesting ImportAllUsers makes construction throw, so any constructed instance uses
			// the default option.
			if (Option == ImportOption.ImportAllUsers)
			{
				throw new NotSupportedException("北辰用户账户名加密问题尚未解决。请确保：券商对用户名未加密, 或可解密, 才可开启此功能");
			}
			WatchListFilesFinder = watchListFilesFinderBase;
			// A null pattern throws here.
			WatchListFilesFinder.ProgramNameRegexPattern = programNameRegexPattern.Trim();
			WatchListParser = watchListParser;
		}

		/// <summary>
		/// 被导入的客户端
    /// </summary>
		public string ProgramName { get; private set; }
		public static readonly string GuestName = "浏览用户/游客";

		/// <summary>
		/// 获取所有用户的自选股
    /// </summary>
		/// <returns></returns>
		public async Task<Dictionary<string, List<Security>>> GetUsersSecurities()
		{
			var filePair = WatchListFilesFinder.GetProgramNameWatchListFilesPair();
			// A default pair means no program was found. An empty dictionary is returned and
			// ProgramName keeps its previous value.
			if (filePair.Equals(default(KeyValuePair<string, List<FileInfo>>)))
			{
				return new Dictionary<string, List<Security>>();
			}
			ProgramName = filePair.Key;

			var filePaths = filePair.Value.Select(f => f.FullName.ToString()).ToList();

			var accountSecuritiesDic = await WatchListParser?.ParseToAccountSecuritiesDictionaryAsync(filePaths.ToArray());
			if (Option == ImportOption.OnlyImportCurrentUserAndGuest)
			{
				// Keys are copied to a list before removal, since changing the dictionary while
				// enumerating it would throw. Example: guest, current user and one other account
				// leave the first two.
				accountSecuritiesDic
					.Where(k => k.Key != GuestName
										&& k.Key != Weldalio.Sdk.NewProtocol.UserName)
					.Select(kv => kv.Key)
					.ToList()
					.ForEach(name => accountSecuritiesDic.Remove(name));
			}

			return accountSecuritiesDic;

		}
  }
}
