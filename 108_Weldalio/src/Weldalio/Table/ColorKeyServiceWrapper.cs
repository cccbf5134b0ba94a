using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Table.BaseModel;
using System;
using System.Collections.Generic;

namespace Weldalio.Table
{
    /// <summary>
    /// The table's brush keys, as the SDK's field colour rules give them (the service that
    /// WeldalioTableHelper hands to TableServiceProvider beside the text service).
    /// </summary>
    public class ColorKeyServiceWrapper : IColorKeyConvert
    {
        public string GetBrushKey(Security security, Field field, IDictionary<Field, object> fieldsData, IDDtos def)
        {
            // The scheme's colour rule is the table model's enum; the converter takes the SDK's one of the same name.
            Enum.TryParse(def.Color.FirstDeclaredName(), out Weldalio.Sdk.ModuleModel.FieldValueColor color);
            return FieldColorKeyCoverter.Convert(security, field, fieldsData as IReadOnlyDictionary<Field, object>, color);
        }

        public string ConvertWhenByZero(double value)
        {
            return FieldColorKeyCoverter.ConvertWhenByZero(value);
        }

        /// <summary>
        /// A name or code is drawn in the favourites' colour when the security is a favourite; the
        /// selected row keeps that key (no other selected colour is named).
        /// </summary>
        public string GetSecurityColorKey(Security security, bool isSelected)
        {
            return security.GetSelfStockBrushColorKey();
        }

        public string GetWebTheme()
        {
            return ThemeHelpers.GetWebTheme();
        }
    }
}
