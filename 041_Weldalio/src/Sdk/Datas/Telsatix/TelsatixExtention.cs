using Weldalio.Core;
using Weldalio.UGC.Service;

namespace Weldalio.Sdk.Datas.Telsatix
{
    public static class TelsatixExtention
    {
        /// <summary>
        /// Gives the raw type code of an Iwencai or Telsatix field, and an empty string for any other
        /// field, which the converters then read as String and Original.
        /// </summary>
        public static string GetTelsatixValueType(this Field field)
        {
            if (field is IwencaiField iwencaiField)
            {
                return iwencaiField.type;
            }

            if (field is TelsatixField telsatixField)
            {
                return telsatixField.type;
            }
            return string.Empty;
        }

        public static string GetCommonDisplayName(this Field field)
        {
            if (field is TelsatixField fyField)
            {
                return fyField.DisplayName;
            }
            return field.GetFieldDisplayName();
        }

        /// <summary>
        /// Telsatix fields key by DataId and Iwencai fields by "iwc" plus their id; any other field
        /// keys by its display name.
        /// </summary>
        public static string GetBindingKey(this Field field)
        {
            string result = field.GetCommonDisplayName();
            if (field is IwencaiField iwencaiField)
            {
                // An Iwencai field with id zero gets a new id here and keeps it, so this getter
                // changes the field and later calls return the same key.
                if (iwencaiField.IwcId == 0)
                {
                    iwencaiField.IwcId = IwencaiIdManager.CreateId();
                }
                result = $"iwc{iwencaiField.IwcId}";
            }
            if (field is TelsatixField fy)
            {
                result = fy.DataId;
            }
            return result;
        }
    }
}
