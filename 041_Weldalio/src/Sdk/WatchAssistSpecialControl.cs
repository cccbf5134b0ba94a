/*
 * Holds one special control's identity, size, value range, tick, type and decimal count, and
 * round-trips it through an XML element. Every property setter stores its value and raises the
 * IsUpdated flag, while the import methods fill the backing fields directly from attributes. The
 * numeric values are dynamic because their runtime type comes from GetValue, which parses each
 * attribute string against a type name. The range and tick values are parsed with the control's
 * own ValueType, so that field must be read first. ImportMergedConfig lays a user element over a
 * default element, falling back field by field.
 */
using Weldalio.Sdk.Config;
using System;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Weldalio.Sdk
{
    public class WatchAssistSpecialControl : DynamicParameterBase, IConfig<XElement>
    {
        #region set and get

        private string _identity;
        public string Identity
        {
            get
            {
                return _identity;
            }
            set
            {
                _identity = value;
                // Raised on every assignment, even when the new value equals the old one; nothing
                // in this class sets it back to false.
                IsUpdated = true;
            }
        }
        private string _name;
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                IsUpdated = true;
            }
        }
        private string _id;
        public string Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                IsUpdated = true;
            }
        }

        /// <summary>
        /// Held as dynamic so the value can carry whatever type GetValue returns for "int" on
        /// import.
        /// </summary>
        private dynamic _width;
        public dynamic Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
                IsUpdated = true;
            }
        }

        private dynamic _height;
        public dynamic Height
        {
            get
            {
                return _height;
            }
            set
            {
                _height = value;
                IsUpdated = true;
            }
        }
       
        private bool _isInfiniteMax;
        public bool IsInfiniteMax
        {
            get
            {
                return _isInfiniteMax;
            }
            set
            {
                _isInfiniteMax = value;
                IsUpdated = true;
            }
        }
        private dynamic _startValue;
        public dynamic StartValue
        {
            get
            {
                return _startValue;
            }
            set
            {
                _startValue = value;
                IsUpdated = true;
            }
        }
        private dynamic _endValue;
        public dynamic EndValue
        {
            get
            {
                return _endValue;
            }
            set
            {
                _endValue = value;
                IsUpdated = true;
            }
        }
        
        private dynamic _minValue;
        public dynamic MinValue
        {
            get
            {
                return _minValue;
            }
            set
            {
                _minValue = value;
                IsUpdated = true;
            }
        }
        private dynamic _maxValue;
        public dynamic MaxValue
        {
            get
            {
                return _maxValue;
            }
            set
            {
                _maxValue = value;
                IsUpdated = true;
            }
        }
        private string _valueType;
        /// <summary>
        /// Type name passed to GetValue when importing StartValue, EndValue, MinValue, MaxValue and
        /// Tick, so it also decides how those dynamic values are parsed.
        /// </summary>
        public string ValueType
        {
            get
            {
                return _valueType;
            }
            set
            {
                _valueType = value;
                IsUpdated = true;
            }
        }


        private dynamic _tick;
        /// <summary>
        /// Unlike the other dynamic values, Tick is written on export through SetValue with
        /// ValueType rather than as the raw object.
        /// </summary>
        public dynamic Tick
        {
            get
            {
                return _tick;
            }
            set
            {
                _tick = value;
                IsUpdated = true;
            }
        }
        private string _type;
        public string Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
                IsUpdated = true;
            }
        }
        private int _decimal;
        public int Decimal
        {
            get
            {
                return _decimal;
            }
            set
            {
                _decimal = value;
                IsUpdated = true;
            }
        }
        #endregion

        /// <summary>
        /// The setters only ever set this to true. The import methods write the backing fields
        /// directly, so they leave it as it was.
        /// </summary>
        public bool IsUpdated { get; set; }

        /// <summary>
        /// Writes each property as an attribute of a WatchAssistSpecialControl element, using the
        /// same names ImportConfig reads, so an exported element can be imported back. XAttribute
        /// rejects a null value, so every property, including the strings, must be set before
        /// export.
        /// </summary>
        public XElement ExportConfig()
        {
            return new XElement("WatchAssistSpecialControl",
                 new XAttribute(nameof(Identity),Identity),
                 new XAttribute(nameof(Name), Name),
                 new XAttribute(nameof(Id), Id),
                 new XAttribute(nameof(ValueType), ValueType),
                  new XAttribute(nameof(Width), Width),
                 new XAttribute(nameof(Height), Height),
                 new XAttribute(nameof(IsInfiniteMax), IsInfiniteMax),
                 new XAttribute(nameof(StartValue), StartValue),
                 new XAttribute(nameof(EndValue), EndValue),
                 new XAttribute(nameof(MinValue), MinValue),
                 new XAttribute(nameof(MaxValue), MaxValue),
                 new XAttribute(nameof(Tick), SetValue(Tick, ValueType)),
                 new XAttribute(nameof(Type), Type),
                 new XAttribute(nameof(Decimal),Decimal)
                );

        }

        /// <summary>
        /// Loads every field from one element of the form ExportConfig writes.
        /// </summary>
        public void ImportConfig(XElement xe)
        {
            // Every attribute must be present: Attribute returns null for a missing name, and
            // reading Value from it throws, leaving the fields already assigned changed.
            _identity = xe.Attribute("Identity").Value as string;
            _name = xe.Attribute("Name").Value as string;
            _id = xe.Attribute("Id").Value as string;
            // ValueType is assigned before the range and tick values because their GetValue calls
            // read the ValueType property, which returns this field; moving this line lower would
            // parse them with the previous type.
            _valueType = xe.Attribute("ValueType").Value as string;
            _width = GetValue(xe.Attribute("Width").Value as string, "int");
            _height = GetValue(xe.Attribute("Height").Value as string, "int");
            // GetValue with "bool" yields a dynamic result that is converted to bool at run time
            // on assignment; Decimal with "int" below works the same way.
            _isInfiniteMax = GetValue(xe.Attribute("IsInfiniteMax").Value as string, "bool");
            _startValue = GetValue(xe.Attribute("StartValue").Value as string, ValueType);
            _endValue = GetValue(xe.Attribute("EndValue").Value as string, ValueType);
            _minValue = GetValue(xe.Attribute("MinValue").Value as string, ValueType);
            _maxValue = GetValue(xe.Attribute("MaxValue").Value as string,ValueType);
            _tick = GetValue(xe.Attribute("Tick").Value as string,ValueType);
            _type = xe.Attribute("Type").Value as string;          
            _decimal = GetValue(xe.Attribute("Decimal").Value as string,"int");

        }

        /// <summary>
        /// For each attribute the user's parsed value is taken unless it is null, and only then is
        /// the default element's attribute read.
        /// </summary>
        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            // Without a user element the default is imported as it is, under the same rule that
            // every attribute must be present.
            if (xe_user == null)
            {
                ImportConfig(xe_default);
                return;
            }
            // Because of ??, the default side is evaluated only when the user side is null, so the
            // default element needs an attribute only where that fallback is reached; the user
            // element must have every one.
            _identity = xe_user.Attribute("Identity").Value as string ?? xe_default.Attribute("Identity").Value as string;
            _name = xe_user.Attribute("Name").Value as string ?? xe_default.Attribute("Name").Value as string;
            _id = xe_user.Attribute("Id").Value as string ?? xe_default.Attribute("Id").Value as string;
            // Width, Height and IsInfiniteMax are parsed with fixed type names on both sides, so
            // their place before ValueType does not matter.
            _width = GetValue(xe_user.Attribute("Width").Value as string, "int") ?? GetValue(xe_default.Attribute("Width").Value as string, "int");
            _height = GetValue(xe_user.Attribute("Height").Value as string, "int") ?? GetValue(xe_default.Attribute("Height").Value as string, "int");
            _isInfiniteMax = GetValue(xe_user.Attribute("IsInfiniteMax").Value as string, "bool") ?? GetValue(xe_default.Attribute("IsInfiniteMax").Value as string, "bool");
            // Set before the range values, which pass ValueType to GetValue for both elements; the
            // default's strings are therefore parsed with the merged type, not necessarily with
            // their own.
            _valueType = xe_user.Attribute("ValueType").Value as string ?? xe_default.Attribute("ValueType").Value as string;
            _startValue = GetValue(xe_user.Attribute("StartValue").Value as string, ValueType) ?? GetValue(xe_default.Attribute("StartValue").Value as string, ValueType);
            _endValue = GetValue(xe_user.Attribute("EndValue").Value as string, ValueType) ?? GetValue(xe_default.Attribute("EndValue").Value as string, ValueType);
            _minValue = GetValue(xe_user.Attribute("MinValue").Value as string, ValueType) ?? GetValue(xe_default.Attribute("MinValue").Value as string, ValueType);
            _maxValue = GetValue(xe_user.Attribute("MaxValue").Value as string, ValueType) ?? GetValue(xe_default.Attribute("MaxValue").Value as string, ValueType);
            _tick = GetValue(xe_user.Attribute("Tick").Value as string, ValueType) ?? GetValue(xe_default.Attribute("Tick").Value as string, ValueType);
            _type = xe_user.Attribute("Type").Value as string ?? xe_default.Attribute("Type").Value as string;
            _decimal = GetValue(xe_user.Attribute("Decimal").Value as string, "int") ?? GetValue(xe_default.Attribute("Decimal").Value as string, "int");
        }
    }
}
