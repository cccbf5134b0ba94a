namespace Weldalio.Widgets
{
    /// <summary>
    /// The contribution table asks its owner for one sorted page: the sort field's id, the order and the
    /// first row.
    /// </summary>
    public delegate void RequsetDateEventHandler(uint field_id, string sort_order, int sort_begin);

    /// <summary>The contribution table asks its owner for the whole sorted list and the other data.</summary>
    public delegate void RequsetALLDateEventHandler();

    /// <summary>A row of the contribution table was double-clicked: its index.</summary>
    public delegate void DoDoubleClick(int index);
}
