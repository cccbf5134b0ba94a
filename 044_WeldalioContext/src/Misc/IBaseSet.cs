/*
 * Read-write base settings for lists and the boss key; RaiseFallMode is held as a string, not as
 * the RaiseFallMode enum.
 */
using Weldalio.Context.Misc;

namespace Weldalio.Context.Misc
{
		public interface IBaseSet : IWeldalioInterface
		{
				ListScrollType ListScrollType { get; set; }

				AddStockDirectionType AddStockDirectionType { get; set; }

				bool LoopPage { get; set; }

				bool IsShowTrendWindow { get; set; }

				IBossKeyConfig BossKeyConfig { get; set; }

				string RaiseFallMode { get; set; }
		}
}
