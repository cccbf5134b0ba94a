namespace Weldalio.Table
{
    /// <summary>
    /// The table a menu command was chosen on; the commands cast it to the table type they act on.
    /// </summary>
    public interface IMenuFunctionHandler
    {
    }
}
