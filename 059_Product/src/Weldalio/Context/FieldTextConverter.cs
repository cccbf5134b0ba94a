/*
 * Turns field values into display text through the SDK's FieldTextConverter. A static table maps
 * display-scheme formats to UGC service formats, and two further formats get special handling. Any
 * other format falls back to hard text. The helper methods convert with one fixed format and pass
 * no field dictionary.
 */
using Weldalio.Context.DisplayScheme;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UGC.Service;
using static Weldalio.UI.Theme;
using System.Collections.Generic;

namespace Weldalio.Context
{
    public class FieldTextConverter : IFieldTextConverter
    {
        /// <summary>
        /// The table is static and shared by every instance. Some pairs map to differently named
        /// target members, for example EPrecise to ENumber3 and ERMB to EREUM. Change a pair only
        /// with the SDK's formatting in mind.
        /// </summary>
        static Dictionary<DisplayScheme.FieldValueFormat, UGC.Service.FieldValueFormat> _dicForamt = new Dictionary<DisplayScheme.FieldValueFormat, UGC.Service.FieldValueFormat>()
        {
            { DisplayScheme.FieldValueFormat.EHardText, UGC.Service.FieldValueFormat.EHardText },
            { DisplayScheme.FieldValueFormat.ENumber, UGC.Service.FieldValueFormat.ENumber },
            { DisplayScheme.FieldValueFormat.EPrecise, UGC.Service.FieldValueFormat.ENumber3 },
            { DisplayScheme.FieldValueFormat.EPercentage, UGC.Service.FieldValueFormat.EPercentage },
            { DisplayScheme.FieldValueFormat.EMillion, UGC.Service.FieldValueFormat.EMWAN },
            { DisplayScheme.FieldValueFormat.EYiByWan, UGC.Service.FieldValueFormat.ERMB },
            { DisplayScheme.FieldValueFormat.EMillionByYuan, UGC.Service.FieldValueFormat.EYI },
            { DisplayScheme.FieldValueFormat.ERMB, UGC.Service.FieldValueFormat.EREUM }
        };

        /// <summary>
        /// Formats in the table are checked first. DefaultNum3 and EMWANNoDefault are tested only
        /// when the table has no entry. Any other format is rendered as EHardText.
        /// </summary>
        public string GetText(Security security, Field id, object field_value, DisplayScheme.FieldValueFormat cell_format, Dictionary<Field, object> fields_data)
        {
            if (_dicForamt.TryGetValue(cell_format, out var format))
            {
                return Sdk.ModuleModel.FieldTextConverter.Convert(security,id, field_value, format,fields_data);               
            }
            else if (DisplayScheme.FieldValueFormat.DefaultNum3 == cell_format)
            {
                // The cast unboxes field_value, so it must be a boxed double. A boxed int throws
                // InvalidCastException, and null throws NullReferenceException. This path also
                // drops fields_data.
                return PreciseToText(security, id, (double)field_value);
            }
            else if (DisplayScheme.FieldValueFormat.EMWANNoDefault == cell_format)
            {
                // Unlike DefaultNum3, this path keeps fields_data and uses ENumber3.
                return Sdk.ModuleModel.FieldTextConverter.Convert(security, id, field_value, UGC.Service.FieldValueFormat.ENumber3, fields_data);
            }

            return Sdk.ModuleModel.FieldTextConverter.Convert(security, id, field_value, UGC.Service.FieldValueFormat.EHardText, fields_data);
        }

        /// <summary>
        /// This converts with ENumber and passes null for the field dictionary.
        /// </summary>
        public string NumberToText(Security security, Field id, double field_value, bool withPlus = false)
        {
            return Sdk.ModuleModel.FieldTextConverter.Convert(security, id, field_value, UGC.Service.FieldValueFormat.ENumber, null);
        }

        public string PercentageToText(Security security, Field id, double field_value, int field_decimal = -1, bool withPlus = false)
        {
            return Sdk.ModuleModel.FieldTextConverter.Convert(security, id, field_value, UGC.Service.FieldValueFormat.EPercentage, null);
        }

        public string PreciseToText(Security security, Field id, double field_value, int field_decimal = -1, bool withPlus = false)
        {
            return Sdk.ModuleModel.FieldTextConverter.Convert(security, id, field_value, UGC.Service.FieldValueFormat.ENumber3, null);
        }
    }
}
