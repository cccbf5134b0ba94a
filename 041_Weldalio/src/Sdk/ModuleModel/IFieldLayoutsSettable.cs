namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// Write-only: supplies the field and layout configuration.
    /// </summary>
    public interface IFieldLayoutsSettable
    {
        /// <summary>
        /// The value is assigned in one call.
        /// </summary>
        SecurityFieldAndLayouts fields_and_layouts { set; }
    }
}
