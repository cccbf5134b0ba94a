/*
 * Declares five sender-and-args delegate types for notifications about hiding sensitive info, lock
 * changes, login state, shortcuts and strong refreshes.
 */
namespace Product.B2B
{
    public delegate void HideSensitiveInfoChangedEventHandler(object sender, HideSensitiveInfoChangedEventArgs e);

    public delegate void LockChangedEventHandler(object sender, LockChangedEventArgs e);

    public delegate void LoginStateChangedHandler(object sender, LoginStateChangedEventArgs e);

    public delegate void ShortcutHandler(object sender, ShortcutArgs e);

    public delegate void StrongRefreshedEventHandler(object sender, StrongRefreshedEventArgs e);
}
