namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A widget whose shown fields are chosen by a layout key.
    /// </summary>
    public interface ISetFields
    {
        void SetFields(string Key);
    }
}
