namespace Weldalio.Plugins
{
    /// <summary>
    /// What a FieldGrid cell binds to: the field's display name, its value and the quote field
    /// that formats and colours the value.
    /// </summary>
    public interface IFieldCellViewModel
    {
        string FieldName { get; set; }

        object FieldValue { get; set; }

        Weldalio.Core.QuoteField Field { get; set; }
    }
}
