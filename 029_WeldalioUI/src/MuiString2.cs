/*
 * Holds one text in four locales (en-us, zh-cn, zh-tw, ja-jp), built from an XML element's
 * attributes, with value equality over all four strings.
 */
using System.Xml.Linq;

namespace Weldalio.UI
{
	public class MuiString2
	{
		public static string invalidate { get; set; } = "无效字段";
		public string En_Us { get; set; } = string.Empty;
		public string Zh_Cn { get; set; } = string.Empty;
		public string Zh_Tw { get; set; } = string.Empty;
		public string Ja_Jp { get; set; } = string.Empty;
		public static string UnKnoW = "N/A";
		public static string CH_UnKnoW = "未知";

		/// <summary>
		/// Reads all four attributes. A missing attribute makes Attribute return null, so reading
		/// .Value throws NullReferenceException.
		/// </summary>
		public static MuiString2 FromXElement(XElement xe)
		{
			return new MuiString2
			{
				En_Us = GetReferenceString(xe.Attribute("en-us").Value),
				Zh_Cn = GetReferenceString(xe.Attribute("zh-cn").Value),
				Zh_Tw = GetReferenceString(xe.Attribute("zh-tw").Value),
				Ja_Jp = GetReferenceString(xe.Attribute("ja-jp").Value)
			};
		}

		/// <summary>
		/// Maps null or empty to string.Empty. Otherwise it returns an equal string, swapping in
		/// the shared static instance when the input matches one of the three placeholder values.
		/// </summary>
		public static string GetReferenceString(string source)
		{
			if (string.IsNullOrEmpty(source)) return string.Empty;
			if (source.Equals(MuiString2.invalidate)) return MuiString2.invalidate;
			if (source.Equals(MuiString2.UnKnoW)) return MuiString2.UnKnoW;
			if (source.Equals(MuiString2.CH_UnKnoW)) return MuiString2.CH_UnKnoW;
			return source;
		}

		#region Equals
		/// <summary>
		/// XORs the four hashes, which agrees with Equals. Swapping the values of two locales gives
		/// the same hash.
		/// </summary>
		public override int GetHashCode()
		{
			return Zh_Cn.GetHashCode() ^ Zh_Tw.GetHashCode() ^ En_Us.GetHashCode() ^ Ja_Jp.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			MuiString2 mstr = obj as MuiString2;
			if (mstr == null) return false;
			return En_Us == mstr.En_Us && Zh_Cn == mstr.Zh_Cn && Zh_Tw == mstr.Zh_Tw && Ja_Jp == mstr.Ja_Jp;
		}
		#endregion
	}
}
