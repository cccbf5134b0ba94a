/*
 * Implements ITextConvert by forwarding each call to FieldTextConverter or Helpers. The first
 * Convert also translates the scheme's format enum into the SDK's enum by name before converting.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Table.BaseModel;
using System;
using System.Collections.Generic;
using System.Text;

namespace Weldalio.Table
{
    public class TextServiceWrapper : ITextConvert
    {
        public string Convert(Security security, Field id, IDictionary<Field, object> fields_data, IDDtos def)
        {
            // fields_data must also implement IReadOnlyDictionary; otherwise the "as" cast passes
            // null to the converter.
            // The scheme's format is the table model's enum; the converter takes the SDK's one of the same name.
            Enum.TryParse(def.Format.FirstDeclaredName(), out Weldalio.Sdk.ModuleModel.FieldValueFormat format);
            // When the name has no match in the SDK enum, TryParse leaves format at that enum's
            // default value and conversion goes ahead with it.
            return FieldTextConverter.Convert(security, id, fields_data as IReadOnlyDictionary<Field, object>, format);
        }

        public string Convert(FieldDataType type, object value, Field defaultField = null)
        {
            return FieldTextConverter.Convert(type, value, defaultField);
        }

        public string GetQFWNumber(double value, int decim)
        {
            return FieldTextConverter.GetQFWNumber(value, decim);
        }

        public string GetWan()
        {
            return FieldTextConverter.GetWan();
        }

        public string GetYi()
        {
            return FieldTextConverter.GetYi();
        }

        public List<string> IsChangeBackGroud(Security security, Field id, IDictionary<Field, object> fields_data)
        {
            // The colour argument is always FieldValueColor.Nothing.
            return FieldTextConverter.IsChangeBackGroud(security, id, fields_data, Weldalio.Sdk.ModuleModel.FieldValueColor.Nothing);
        }

        public bool IsLimitUpOrLimitDown(Security se, double value, double upperlim, double lowerlim)
        {
            return Helpers.IsLimitUpOrLimitDown(se, value, upperlim, lowerlim);
        }
    }
}
