namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// Marks the element that groups a set of modules (a page or a module group container):
    /// widgets find their group by looking up the nearest parent of this type.
    /// </summary>
    public interface IModuleGroup
    {
    }
}
