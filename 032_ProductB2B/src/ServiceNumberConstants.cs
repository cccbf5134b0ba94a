/*
 * Builds the endpoint URLs for the service-number and watch-list requests by joining BaseUrl
 * (trailing slashes trimmed), a route prefix and a fixed path. The prefix is picked once, on first
 * read, from whether a marker file sits beside the executable, and is then cached. BaseUrl must be
 * set before any URL is read, because every URL property is rebuilt from it on each access.
 */
using System.IO;

namespace Product.B2B
{
	internal static class ServiceNumberConstants
	{
		public static string BaseUrl { get; set; } = string.Empty;

		/// <summary>
		/// Null means the prefix is not yet resolved; because this field is public, assigning it
		/// directly skips the file check.
		/// </summary>
		public static string firstRoutePath;

		public static string FirstRoutePath
		{
			get
			{
				if (firstRoutePath == null)
				{
					// Only the file's existence matters, not its contents: if it exists the prefix
					// is empty, otherwise the fixed prefix is used.
					if (File.Exists(Path.Combine(AppPath.ExeEntryFolder, "ServiceNumberUrl.txt")))
					{
						firstRoutePath = "";
					}
					else
					{
						firstRoutePath = "yhzxgv3/";
					}
				}
				return firstRoutePath;
			}
		}

		/// <summary>
		/// Example: a BaseUrl of "a//" becomes "a", then "/" is added, then the prefix and the
		/// path, so there is exactly one slash at the join.
		/// </summary>
		public static string SmsSendUrl => BaseUrl.TrimEnd('/') + "/" + FirstRoutePath + "ctc-serviceNo/basic/captcha/sendSmsCaptcha";

		public static string GraphCode => BaseUrl.TrimEnd('/') + "/" + FirstRoutePath + "ctc-serviceNo/logout";

		public static string LoginOrSignupUrl => BaseUrl.TrimEnd('/') + "/" + FirstRoutePath + "ctc-serviceNo/login";

		public static string SyncAll => BaseUrl.TrimEnd('/') + "/" + FirstRoutePath + "ctczt-optionalStock/syncAll";

		public static string DownloadAll => BaseUrl.TrimEnd('/') + "/" + FirstRoutePath + "ctczt-optionalStock/queryOptionalStock";

		public static string UploadPartly => BaseUrl.TrimEnd('/') + "/" + FirstRoutePath + "ctczt-optionalStock/syncOpr";

		public static string ChangeMob => BaseUrl.TrimEnd('/') + "/" + FirstRoutePath + "ctc-serviceNo/update";

		public static string BindCustomNumber => BaseUrl.TrimEnd('/') + "/" + FirstRoutePath + "ctc-serviceNo/relaCustNo";
	}
}
