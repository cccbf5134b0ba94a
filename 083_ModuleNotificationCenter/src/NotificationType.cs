namespace Module.NotificationCenter
{
    /// <summary>
    /// The message center's kinds of message. A kind drawn with the drawing of one of
    /// <see cref="Weldalio.Context.Misc.NotificationTypes"/> takes that type's number, so the kind of a
    /// message (its int <c>GropuType</c>) converts to and from this enum; the others follow them.
    /// </summary>
    public enum NotificationType
    {
        Default = -1,
        Weldalio = 0,
        Ding = 1,
        My = 2,
        Require = 3,
        HuaCode = 4,
        Stock = 6,
        Event = 7,
        RuntimeReminding = 10,
        SystemNotice = 11,
        ShowDocument = 12,
        Trade = 13,
        System = 14,
        T2 = 15,
        Agent = 16,
        Public = 17,
    }
}
