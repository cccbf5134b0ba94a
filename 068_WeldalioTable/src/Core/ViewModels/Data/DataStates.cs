namespace Weldalio.Table.Core.ViewModels.Data
{
    public enum CellState
    {
        Normal,
        Selected,
    }

    public enum RowState
    {
        Normal,
        Selected,
    }
}
