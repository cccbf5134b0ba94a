namespace Weldalio.Sdk
{
    /// <summary>
    /// The mini apps' settings (such as "window_set": "only" or "always", whether a jump from a
    /// mini-app window brings the main window up). They stand among the user's personal settings
    /// under "mini_app/" + key; a key never written reads as personal_center.bad_value.
    /// </summary>
    public class MiniAppManager
    {
        public static readonly MiniAppManager instance = new MiniAppManager(personal_center.instance);

        private const string Prefix = "mini_app/";

        private readonly personal_center settings;

        public MiniAppManager(personal_center settings)
        {
            this.settings = settings;
        }

        public string get_key_value(string key)
        {
            return settings.GetValue(Prefix + key);
        }

        public bool write_key_value(string key, string value)
        {
            return settings.SetValue(Prefix + key, value);
        }

        /// <summary>
        /// The address a mini app opens: the one given, else the one kept under the app type's name;
        /// null when neither is set.
        /// </summary>
        public string AddressOf(MinAppType type, string url)
        {
            if (!string.IsNullOrEmpty(url))
            {
                return url;
            }
            var kept = get_key_value(type.ToString());
            return string.IsNullOrEmpty(kept) || kept == personal_center.bad_value ? null : kept;
        }
    }
}
