namespace Weldalio.Sdk
{
    /// <summary>
    /// Flags that change how a self-stock edit is applied. none requests neither a rollback nor a
    /// change notification.
    /// </summary>
    public enum SelfStockOptions
    {
        none = 0,
        RollBack = 1,
        NeedNotifyChanged = 2,
        /// <summary>The user centre's sync when its pop-up opens with local changes.</summary>
        Replace = 4,
        // Sync the list with the server now (the security grid's).
        Sync = 8,
        /// <summary>The restore window's sync after a restore, without a dialog.</summary>
        HideDialog = 16,
    }
}
