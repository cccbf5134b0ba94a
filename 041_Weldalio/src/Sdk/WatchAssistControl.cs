/*
 * Holds one watch-assist control's settings and converts them to and from a WatchAssistControl XML
 * element. Every property setter raises IsUpdated, but ImportConfig and ImportMergedConfig write
 * the backing fields directly, so loading a configuration leaves the flag as it was. Value,
 * MinValue, MaxValue and StepNumber are parsed through the base class's GetValue using the
 * ValueType string, so ValueType has to be read before them on import. ImportMergedConfig combines
 * a default and a user element, and each typed value prefers the user's non-empty text.
 */
using System;
using Weldalio.Sdk.Config;
using System.Xml.Linq;
using System.Collections.Concurrent;
using Weldalio.Context.Interface;

namespace Weldalio.Sdk
{
    public class WatchAssistControl: DynamicParameterBase, IConfig<XElement>
    {
        private string _identity;

        public string Identity
        {
            get => _identity;
            set
            {
                _identity = value;
                // All fifteen setters follow this pattern: store the value and mark the object
                // changed; nothing in this class clears the flag again.
                IsUpdated = true;
            }
        }

        private string _name;
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                IsUpdated = true;
            }
        }
        private string _id;
        public string Id
        {
            get => _id;
            set
            {
                _id = value;
                IsUpdated = true;
            }
        }

        private string _compare;
        public string Compare
        {
            get => _compare;
            set
            {
                _compare = value;
                IsUpdated = true;
            }
        }
        private string _appendix;
        public string Appendix
        {
            get => _appendix;
            set
            {
                _appendix = value;
                IsUpdated = true;
            }
        }

        private string _valueType;
        public string ValueType
        {
            get => _valueType;
            set
            {
                _valueType = value;
                IsUpdated = true;
            }
        }

        private dynamic _value;
        public dynamic Value
        {
            get => _value;
            set
            {
                _value = value;
                IsUpdated = true;
            }
        }

        private dynamic _minValue;
        public dynamic MinValue
        {
            get => _minValue;
            set
            {
                _minValue = value;
                IsUpdated = true;
            }
        }

        private dynamic _maxValue;
        public dynamic MaxValue
        {
            get => _maxValue;
            set
            {
                _maxValue = value;
                IsUpdated = true;
            }
        }

        /// <summary>
        /// Starts at 1, and import leaves it at 1 when the StepNumber attribute is missing or
        /// empty, because TryGetValue assigns only on a non-empty string.
        /// </summary>
        private dynamic _StepNumber = 1;
        public dynamic StepNumber
        {
            get => _StepNumber;
            set
            {
                _StepNumber = value;
                IsUpdated = true;
            }
        }

        private string _oriental;
        public string Oriental
        {
            get => _oriental;
            set
            {
                _oriental = value;
                IsUpdated = true;
            }
        }


        private string _type;
        public string Type
        {
            get => _type;
            set
            {
                _type = value;
                IsUpdated = true;
            }
        }

        private string _unit;
        public string Unit
        {
            get => _unit;
            set
            {
                _unit = value;
                IsUpdated = true;
            }
        }

        private int _decimal;
        public int Decimal
        {
            get => _decimal;
            set
            {
                _decimal = value;
                IsUpdated = true;
            }
        }

        private string _flag;
        public string Flag
        {
            get => _flag;
            set
            {
                _flag = value;
                IsUpdated = true;
            }
        }

        public bool IsUpdated { get; set; }

        /// <summary>
        /// XAttribute rejects a null value, so every property except MaxValue must be non-null
        /// here, and a null MaxValue simply produces no attribute. Only Value is passed through
        /// SetValue with ValueType; MinValue, StepNumber and MaxValue are written from their stored
        /// objects.
        /// </summary>
        public XElement ExportConfig()
        {
            XElement rtn = new XElement("WatchAssistControl",
                new XAttribute("Identity", Identity),
                new XAttribute("Name", Name),
                new XAttribute("Id", Id),
                new XAttribute("Compare", Compare),
                new XAttribute("Value", SetValue((dynamic)Value, ValueType)),
                new XAttribute("ValueType", ValueType),
                new XAttribute("MinValue", MinValue),
                new XAttribute("StepNumber", StepNumber),
                new XAttribute("Type", Type),
                new XAttribute("Unit", Unit),
                new XAttribute("Flag", Flag),
                new XAttribute("Decimal", Decimal),
                new XAttribute("Oriental", Oriental),
                new XAttribute("Appendix", Appendix)
            );

            if (MaxValue != null)
                rtn.Add(new XAttribute("MaxValue", MaxValue));

            return rtn;
        }

        /// <summary>
        /// Converts strVal with the base class's GetValue using strType, stores it in refVal and
        /// returns true. A null or empty string leaves refVal untouched and returns false, which is
        /// how missing optional attributes keep the field's current value.
        /// </summary>
        private bool TryGetValue<T>(string strVal, string strType, ref T refVal)
        {
            var rtn = false;

            if (!string.IsNullOrEmpty(strVal))
            {
                refVal = GetValue(strVal, strType);
                rtn = true;
            }

            return rtn;
        }

        /// <summary>
        /// The user string is tried first, and because || short-circuits, the default is read only
        /// when the user string is null or empty. Example: user Value "" and default Value "5"
        /// parse "5"; if both are empty, the field keeps its current value and the result is false.
        /// </summary>
        private bool TryGetMergeValue<T>(string strUserVal, string strDefVal, string strType, ref T refVal)
        {
            return (TryGetValue(strUserVal, strType, ref refVal) || TryGetValue(strDefVal, strType, ref refVal));
        }


        /// <summary>
        /// Identity, Name, Id, Compare, ValueType, Type, Unit and Flag are read without a null
        /// check, so the element must carry them or the call throws NullReferenceException; the
        /// remaining attributes are optional.
        /// </summary>
        public void ImportConfig(XElement xe)
        {
            _identity = xe.Attribute("Identity").Value;
            _name = xe.Attribute("Name").Value;
            _id = xe.Attribute("Id").Value;
            _compare = xe.Attribute("Compare").Value;
            // Stored before the typed values because the next four calls pass the ValueType
            // property, which reads _valueType, to choose how each string is parsed.
            _valueType = xe.Attribute("ValueType").Value;
            TryGetValue(xe.Attribute("Value")?.Value, ValueType, ref _value);
            TryGetValue(xe.Attribute("MinValue")?.Value, ValueType, ref _minValue);
            TryGetValue(xe.Attribute("MaxValue")?.Value, ValueType, ref _maxValue);
            TryGetValue(xe.Attribute("StepNumber")?.Value, ValueType, ref _StepNumber);
            _type = xe.Attribute("Type").Value;
            _unit = xe.Attribute("Unit").Value;
            _flag = xe.Attribute("Flag").Value;
            // Decimal is parsed with the fixed type "int" rather than ValueType; when absent it
            // keeps its current value, which is 0 on a new object.
            TryGetValue(xe.Attribute("Decimal")?.Value, "int", ref _decimal);
            // Missing Oriental becomes "Horizontal" and missing Appendix an empty string, so both
            // are non-null after import and can be exported.
            _oriental = xe.Attribute("Oriental")?.Value ?? "Horizontal";
            _appendix = xe.Attribute("Appendix")?.Value ?? "";
        }

        /// <summary>
        /// With one element null, the other is imported alone through ImportConfig; if both are
        /// null, ImportConfig receives null and throws.
        /// </summary>
        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            if (xe_user == null)
            {
                ImportConfig(xe_default);
                return;
            }

            if (xe_default == null)
            {
                ImportConfig(xe_user);
                return;
            }

            // The user element must carry Identity, Name, Id, Compare, ValueType, Type, Unit and
            // Flag, since each is read through Attribute(...).Value without a null check.
            _identity = xe_user.Attribute("Identity").Value ?? xe_default.Attribute("Identity").Value;
            _name = xe_user.Attribute("Name").Value ?? xe_default.Attribute("Name").Value;
            _id = xe_user.Attribute("Id").Value ?? xe_default.Attribute("Id").Value;
            _compare = xe_user.Attribute("Compare").Value ?? xe_default.Attribute("Compare").Value;
            _valueType = xe_user.Attribute("ValueType").Value ?? xe_default.Attribute("ValueType").Value;
            // ValueType is merged just above, so these values are parsed with the merged type;
            // each takes the user's non-empty text, else the default's, else keeps its field's
            // current value.
            TryGetMergeValue(xe_user.Attribute("Value")?.Value, xe_default.Attribute("Value")?.Value, ValueType, ref _value);
            TryGetMergeValue(xe_user.Attribute("MinValue")?.Value, xe_default.Attribute("MinValue")?.Value, ValueType, ref _minValue);
            TryGetMergeValue(xe_user.Attribute("MaxValue")?.Value, xe_default.Attribute("MaxValue")?.Value, ValueType, ref _maxValue);
            TryGetMergeValue(xe_user.Attribute("StepNumber")?.Value, xe_default.Attribute("StepNumber")?.Value, ValueType, ref _StepNumber);
            _type = xe_user.Attribute("Type").Value ?? xe_default.Attribute("Type").Value;
            _unit = xe_user.Attribute("Unit").Value ?? xe_default.Attribute("Unit").Value;
            _flag = xe_user.Attribute("Flag").Value ?? xe_default.Attribute("Flag").Value;

            TryGetMergeValue(xe_user.Attribute("Decimal")?.Value, xe_default.Attribute("Decimal")?.Value, "int", ref _decimal);
            // Falls back from the user to the default to a fixed value, so an attribute missing
            // from both yields "Horizontal" here and an empty string for Appendix.
            _oriental = xe_user.Attribute("Oriental")?.Value ?? xe_default.Attribute("Oriental")?.Value ?? "Horizontal";
            _appendix = xe_user.Attribute("Appendix")?.Value ?? xe_default.Attribute("Appendix")?.Value ?? "";
        }
    }
}
