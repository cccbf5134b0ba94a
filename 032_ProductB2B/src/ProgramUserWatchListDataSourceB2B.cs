/*
 * Collects watch-list securities from every import server the B2B instance factory creates and
 * flattens them into one list of per-program, per-user entries. Servers are queried one after
 * another. One that throws is logged and skipped, so the others still contribute and the method
 * itself does not fail.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.AutoImportWatchList;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Product.B2B
{
	static class ProgramUserWatchListDataSourceB2B
	{
		public static async Task<IEnumerable<AutoImportSecurityData>> GetDatas()
		{
			var programUsersSecurities = new List<AutoImportSecurityData>();
			var importServers = B2BProduct.InstanceFactory.CreateSecurityImportServers();
			foreach (var import in importServers)
			{
				try
				{
					var userSecurities = (await import.GetUsersSecurities()).Select(user =>
						new
						{
							QQName = user.Key,
							Securities = user.Value,
						});
					// Each account entry becomes one AutoImportSecurityData tagged with the
					// server's ProgramName, which GetUsersSecurities sets before parsing.
					var autoImportSecurityDatas = userSecurities.Select(_ =>
						new AutoImportSecurityData(import.ProgramName, _.QQName, new ObservableCollection<Security>(_.Securities)));

					programUsersSecurities.AddRange(autoImportSecurityDatas);
				}
				catch(Exception e)
				{
					Logger.Error($@"{nameof(GetDatas)} failed, {import.ProgramName}, exception info:{e} ", true);
					continue;
				}
				// Reached only when the server's parse succeeded.
				LoggerInfo("完成 解析 " + import.ProgramName + " 股票");
			}
            LoggerInfo("完成 解析所有客户端股票");
			return programUsersSecurities;
		}

		private static void LoggerInfo(string message)
		{
			Logger.Info("[自选股导入] "+message, true);
		}
	}
}
