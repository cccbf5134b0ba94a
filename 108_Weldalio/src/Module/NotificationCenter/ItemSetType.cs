/*
 * Declares ItemSetType with three members: Subscrip, PopuWindow and None.
 */
namespace Module.NotificationCenter
{
    public enum ItemSetType
    {
        Subscrip,
        PopuWindow,
        None
    }
}
