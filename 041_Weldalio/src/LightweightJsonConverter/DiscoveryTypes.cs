namespace LightweightJsonConverter
{
    /// <summary>
    /// What the discovery page's default (home) list does with an app the user changed: refresh one
    /// entry, remove it, update it, or refresh all (a batch).
    /// </summary>
    public enum RefreshType
    {
        Single,
        Remove,
        Update,
        Banch,
    }

    /// <summary>
    /// What was done to an app in the discovery controls: added or removed (the older controls'
    /// lower-case names are the same), set as or dropped from the default, chosen or unchosen.
    /// </summary>
    public enum OpType
    {
        Add,
        Remove,
        Delete,
        Set_default,
        Del_default,
        ChoiceApp,
        UnchoiceApp,
        add = Add,
        remove = Remove,
    }
}
