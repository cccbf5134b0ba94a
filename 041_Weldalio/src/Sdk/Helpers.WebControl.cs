namespace Weldalio.Sdk
{
    public static partial class Helpers
    {
        /// <summary>
        /// A page's control call that no browser object carries (the web dispatchers' calls, such as
        /// "free_reg_success_and_login" with the account and password that the page gives): the type and
        /// its two parameters, in the form of the browsers' own web_control_call_event (a plain Action, so that
        /// <see cref="Helpers"/> loads without the browser's WPF types).
        /// </summary>
        public static event System.Action<string, object, object> web_control_call_event;

        /// <summary>Hands a page's control call on to whoever listens (a login box signs in through the auth centre).</summary>
        public static void on_web_control_call(string type, object params1, object params2)
        {
            web_control_call_event?.Invoke(type, params1, params2);
        }
    }
}
