namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A security grid that a sub page marks as its special grid.
    /// </summary>
    public interface ISpecialTemp
    {
        bool is_special_grid { get; set; }
    }
}
