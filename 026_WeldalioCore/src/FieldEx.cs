/*
 * Picks a field's display name: its own DisplayName when it is non-empty, otherwise the QuoteField
 * or IwencaiField DisplayName, otherwise an empty string.
 */
namespace Weldalio.Core {
    public static class FieldEx {
        public static string GetFieldDisplayName(this Field field) {
            string result = string.Empty;

            if (!(string.IsNullOrEmpty(field.DisplayName))) {
                return field.DisplayName;
            }

            if (field is QuoteField) {
                result = ((QuoteField)field).DisplayName;
            } else if (field is IwencaiField) {
                result = ((IwencaiField)field).DisplayName;
            }

            return result;
        }
    }
}
