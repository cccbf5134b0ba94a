using Weldalio.Core;
using System.Windows;

namespace Weldalio.Context.Misc
{
		/// <summary>
		/// The add window hands the actual block edits to the IBlockStockChangeSetable argument,
		/// which the caller supplies and which decides whether each add succeeds.
		/// </summary>
		public interface IBlockStockHelper : IWeldalioInterface
		{
				/// <summary>
				/// 显示一个窗口，用来把一个或者多个股票加到一个板块中。
				/// </summary>
				/// <param name="titleKey"></param>
				/// <param name="ParentWindow"></param>
				/// <param name="blockStockChangeSetable"></param>
				/// <param name="block"></param>
				void ShowWindowToAddSecuritesToBlock(string titleKey, Window ParentWindow, IBlockStockChangeSetable blockStockChangeSetable, Block block);

				/// <summary>
				/// 显示给定股票所属的板块
				/// </summary>
				/// <param name="selected_security"></param>
				void ShowWindowToDeleteSecurityFromBlocks(Security selected_security);
		}
}
