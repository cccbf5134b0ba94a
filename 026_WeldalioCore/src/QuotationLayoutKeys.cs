/*
 * Provides fixed page-name strings for quotation layouts as read-only static properties.
 * GetDefaultLayOutValue in config.keys compares a page name against five of them to pick its
 * defaults. Comparisons are case-sensitive, and some values differ in case from their property
 * names, for example USA is "usa".
 */
namespace Weldalio.Core {
	public static class QuotationLayoutKeys {
		public static string SHSZ { get; } = "SHSZ";
		public static string INDEX { get; } = "INDEX";
		public static string Fund { get; } = "Fund";
		public static string IndexFuture { get; } = "IndexFuture";
		public static string OldIndexFuture { get; } = "OldIndexFuture";
		public static string hongkong { get; } = "hongkong";
		/// <summary>
		/// The @ prefix lets the keyword global serve as a property name.
		/// </summary>
		public static string @global { get; } = "global";
		public static string USA { get; } = "usa";
		public static string Block { get; } = "Block";
		public static string UK { get; } = "uk";
		public static string YesterdayUpperBlock { get; } = "YesterdayUpperBlock";
		public static string Exchange { get; } = "Exchange";
		public static string GoldSpot { get; } = "GoldSpot";
		public static string Bonds { get; } = "Bonds";
		public static string NewThreeBoard { get; } = "NewThreeBoard";
		public static string NewThreeBoardT { get; } = "NewThreeBoardT";
		public static string NewThreeBoardIndex { get; } = "NewThreeBoardIndex";
	}
}
