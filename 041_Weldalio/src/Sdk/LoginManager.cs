namespace Weldalio.Sdk
{
    /// <summary>
    /// The login box's remembered choice to sign in automatically at the next start, kept in the
    /// user's settings (personal_center) under "login_set/auto_login"; the restart and account
    /// switch turn it on or off before the program closes.
    /// </summary>
    public class LoginManager
    {
        public static readonly LoginManager instance = new LoginManager(personal_center.instance);

        private readonly personal_center settings;

        public LoginManager(personal_center settings)
        {
            this.settings = settings;
        }

        public bool IsAutoLogin => settings.GetBoolValue("login_set/auto_login");

        public void SetAutoValue(bool autoLogin)
        {
            settings.SetBoolValue("login_set/auto_login", autoLogin);
        }
    }
}
