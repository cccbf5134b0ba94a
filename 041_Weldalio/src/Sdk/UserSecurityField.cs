/*
 * Maps configured field types to field objects that either read their value from a real-time quote
 * field or compute it themselves. UserSecurityFieldConfig holds the configured types and lazily
 * derives the field list and the quote fields to request. The conversion helpers turn each type
 * into a new instance, and the XML attributes let the abstract base serialize its two subclasses.
 */
using Weldalio.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Weldalio.Sdk
{
    public static class UserSecurityFieldConfig
    {
        /// <summary>
        /// 用户自定义字段
        /// </summary>
        public static List<UserSecurityFieldType> ConfigUserSecurityFieldTypes = new List<UserSecurityFieldType>();
        private static List<UserSecurityField> _configUserSecurityFields;

        public static List<UserSecurityField> ConfigUserSecurityFields
        {
            get
            {
                if (_configUserSecurityFields == null)
                {
                    // Built on first read and kept, so types added to ConfigUserSecurityFieldTypes
                    // afterwards are not reflected here.
                    _configUserSecurityFields = ConfigUserSecurityFieldTypes.ToFieldClasses();
                }

                return _configUserSecurityFields;
            }
        }
        private static IEnumerable<QuoteField> _configedFieldOfQuote;
        /// <summary>
        /// 已配置用户自定义字段需请求quotefield
        /// </summary>
        public static IEnumerable<QuoteField> ConfigedFieldOfQuote
        {
            get
            {
                if (_configedFieldOfQuote == null)
                {
                    // The query is stored unevaluated, so each enumeration rescans the cached
                    // field list; with AddPrice and AddTime configured it yields just latest.
                    _configedFieldOfQuote = from u in ConfigUserSecurityFields where u.QuoteField != null select u.QuoteField;
                }
                return _configedFieldOfQuote;
            }
        }
    }
    public static class UserSecurityFieldTypeToClass
    {
        public static UserSecurityField ToFieldClass(this UserSecurityFieldType userSecurityFieldType)
        {
            if (userSecurityFieldType == UserSecurityFieldType.AddPrice)
            {
                return new UserSecurityAddPrice();
            }
            else if (userSecurityFieldType == UserSecurityFieldType.AddTime)
            {
                return new UserSecurityAddTime();
            }
            else
            {
                // Any type without a branch throws, which also aborts ToFieldClasses for the whole
                // list.
                throw new NotImplementedException("未实现相应字段类型枚举, 到对应的计算类的实现, 请实现");
            }
        }
        public static List<UserSecurityField> ToFieldClasses(this List<UserSecurityFieldType> userSecurityFieldTypes)
        {
            List<UserSecurityField> ret = new List<UserSecurityField>();
            foreach (var type in userSecurityFieldTypes)
            {
                ret.Add(type.ToFieldClass());
            }
            return ret;
        }
    }

    [Serializable]
    [XmlInclude(typeof(UserSecurityAddTime))]
    [XmlInclude(typeof(UserSecurityAddPrice))]
    public abstract class UserSecurityField
    {
        public string FieldValue { get; set; }
        [XmlIgnore]
        public virtual QuoteField QuoteField { get; set; }

        public abstract void UpdateFieldValue(UserSecurity userSecurity);
    }

    [Serializable]
    public class UserSecurityAddPrice : UserSecurityField
    {
        [XmlIgnore]
        public override QuoteField QuoteField { get; set; } = QuoteFields.latest;
        public UserSecurityAddPrice() { }
        /// <summary>
        /// Left empty because the value comes from the latest quote field.
        /// </summary>
        public override void UpdateFieldValue(UserSecurity userSecurity)
        {

        }
    }
    [Serializable]
    public class UserSecurityAddTime : UserSecurityField
    {
        public UserSecurityAddTime() { }
        public override void UpdateFieldValue(UserSecurity userSecurity)
        {
            // Records the moment of conversion in Unix seconds, for example 1700000000.
            FieldValue = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
        }
    }
}
