namespace Weldalio.Sdk
{
    /// <summary>
    /// The live show's stored flags for the iWencai circle (such as "is_guanzhu": "true" while the
    /// user follows it, which the followed-anchors list reads to show the circle's card). They
    /// stand among the user's personal settings under "live_show_iwencai/" + key, as
    /// MiniAppManager keeps the mini apps' settings; a key never written reads as
    /// personal_center.bad_value.
    /// </summary>
    public class LiveShowiWencaiManager
    {
        public static readonly LiveShowiWencaiManager instance = new LiveShowiWencaiManager(personal_center.instance);

        private const string Prefix = "live_show_iwencai/";

        private readonly personal_center settings;

        public LiveShowiWencaiManager(personal_center settings)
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
    }
}
