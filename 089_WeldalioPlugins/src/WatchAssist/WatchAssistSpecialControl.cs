/*
 * Holds one control's settings as bindable properties and moves them to and from an XML element
 * named WatchAssistSpecialControl, with one attribute per property. ExportConfig writes the
 * current values. ImportConfig reads them back from one element, and ImportMergedConfig reads a
 * user element and falls back to a default element. The start, end, min, max and tick values pass
 * through GetValue or SetValue together with ValueType, so ValueType must be set before those
 * fields are read.
 */
using Weldalio.Plugin.Interface;
using Weldalio.Sdk.Config;
using System;
using System.Xml.Linq;

namespace Weldalio.Plugins.WatchAssist
{
    /// <summary>
    /// Every setter below raises IsUpdated; ImportConfig and ImportMergedConfig write the backing
    /// fields directly, so loading a config leaves IsUpdated untouched.
    /// </summary>
    public class WatchAssistSpecialControl : DynamicParameterBase, IConfig<XElement>
    {
        #region 绑定属性

        //同Module Identity
        private string _identity;
        //同Module Identity
        public string Identity
        {
            get { return _identity; }
            set
            {
                // There is no equality check, so assigning the same value still marks the control
                // updated; the same holds for every setter below.
                _identity = value;
                IsUpdated = true;
            }
        }
        //控件名称
        private string _name;
        //控件名称
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                IsUpdated = true;
            }
        }
        //控件ID
        private string _id;
        //控件ID
        public string Id
        {
            get { return _id; }
            set
            {
                _id = value;
                IsUpdated = true;
            }
        }
        //宽度
        private object _width;
        //宽度
        public object Width
        {
            get { return _width; }
            set
            {
                _width = value;
                IsUpdated = true;
            }
        }
        //高度
        private object _height;
        //高度
        public object Height
        {
            get { return _height; }
            set
            {
                _height = value;
                IsUpdated = true;
            }
        }

        //是否无限放大
        private bool _isInfiniteMax;
        //是否无限放大
        public bool IsInfiniteMax
        {
            get { return _isInfiniteMax; }
            set
            {
                _isInfiniteMax = value;
                IsUpdated = true;
            }
        }
        //开始值
        private object _startValue;
        //开始值
        public object StartValue
        {
            get { return _startValue; }
            set
            {
                _startValue = value;
                IsUpdated = true;
            }
        }
        //结束值
        private object _endValue;
        //结束值
        public object EndValue
        {
            get { return _endValue; }
            set
            {
                _endValue = value;
                IsUpdated = true;
            }
        }
        //最小值
        private object _minValue;
        //最小值
        public object MinValue
        {
            get { return _minValue; }
            set
            {
                _minValue = value;
                IsUpdated = true;
            }
        }
        //最大值
        private object _maxValue;
        //最大值
        public object MaxValue
        {
            get { return _maxValue; }
            set
            {
                _maxValue = value;
                IsUpdated = true;
            }
        }
        //数值类型
        private string _valueType;
        //数值类型
        public string ValueType
        {
            // Its text is the type name handed to GetValue and SetValue for the range values and
            // Tick. Changing it does not reconvert values already stored.
            get { return _valueType; }
            set
            {
                _valueType = value;
                IsUpdated = true;
            }
        }
        //间价值
        private  object _tick;
        //间价值
        public object Tick
        {
            get { return _tick; }
            set
            {
                _tick = value;
                IsUpdated = true;
            }
        }
        //控件类型
        private string _type;
        //控件类型
        public string Type
        {
            get { return _type; }
            set
            {
                _type = value;
                IsUpdated = true;
            }
        }
        //小数位
        private int _decimal;
        //小数位
        public int Decimal
        {
            get { return _decimal; }
            set
            {
                _decimal = value;
                IsUpdated = true;
            }
        }
        //是否已更新
        public bool IsUpdated
        {
            // Set to true by every setter above; nothing in this class sets it back to false, and
            // ExportConfig leaves it as it is.
            get;
            set;
        }
        #endregion

        #region 属性配置文件导入实现

        //导出Xml
        public XElement ExportConfig()
        {
            // XAttribute throws ArgumentNullException for a null value, so every reference-typed
            // property must be non-null before export. Only Tick goes through SetValue with
            // ValueType; the other values are written as XAttribute renders them.
            XElement xe = new XElement("WatchAssistSpecialControl",
                new XAttribute("Identity", Identity),
                new XAttribute("Name", Name),
                new XAttribute("Id", Id),
                new XAttribute("ValueType", ValueType),
                new XAttribute("Width", Width),
                new XAttribute("Height", Height),
                new XAttribute("IsInfiniteMax", IsInfiniteMax),
                new XAttribute("StartValue", StartValue),
                new XAttribute("EndValue", EndValue),
                new XAttribute("MinValue", MinValue),
                new XAttribute("MaxValue", MaxValue),
                new XAttribute("Tick", SetValue(Tick,ValueType)),
                new XAttribute("Type", Type),
                new XAttribute("Decimal", Decimal));
            return xe;
        }
        #endregion

        #region 属性配置文件加载实现

        //导入普通属性配置文件
        public void ImportConfig(XElement xe)
        {
            // Every attribute must be present, because each Attribute(...) result is dereferenced
            // without a null check. A missing one stops the import partway, with the earlier
            // fields already overwritten.
            _identity = xe.Attribute("Identity").Value;
            _name = xe.Attribute("Name").Value;
            _id = xe.Attribute("Id").Value;
            // Stored before the range fields because the calls below read it through the ValueType
            // property to convert StartValue, EndValue, MinValue, MaxValue and Tick.
            _valueType = xe.Attribute("ValueType").Value;
            // Width and Height are converted as int here but are typed object, so values set
            // through the properties may hold any type.
            _width = GetValue(xe.Attribute("Width").Value, "int");
            _height = GetValue(xe.Attribute("Height").Value, "int"); 
            _isInfiniteMax = GetValue(xe.Attribute("IsInfiniteMax").Value, "bool");
            _startValue = GetValue(xe.Attribute("StartValue").Value, ValueType);
            _endValue = GetValue(xe.Attribute("EndValue").Value, ValueType);
            _minValue = GetValue(xe.Attribute("MinValue").Value, ValueType);
            _maxValue = GetValue(xe.Attribute("MaxValue").Value, ValueType);
            // This writes the backing field, so like the other fields a plain import leaves
            // IsUpdated untouched.
            _tick = GetValue(xe.Attribute("Tick").Value, ValueType);
            _type = xe.Attribute("Type").Value;
            _decimal = GetValue(xe.Attribute("Decimal").Value, "int");
        }

        //导入混合属性配置文件
        public void ImportMergedConfig(XElement xe_default, XElement xe_user)
        {
            // With no user element only the default is imported, so every attribute of xe_default
            // is then required.
            if (xe_user == null)
            {
                ImportConfig(xe_default);
                return;
            }
            // String attributes fall back one by one: a missing user attribute takes the default's
            // text, but an empty one is kept as empty, since ?. yields null only when the
            // attribute is absent.
            _identity = xe_user.Attribute("Identity")?.Value ?? xe_default.Attribute("Identity").Value;
            _name = xe_user.Attribute("Name")?.Value ?? xe_default.Attribute("Name").Value;
            _id = xe_user.Attribute("Id")?.Value ?? xe_default.Attribute("Id").Value;
            // Converted attributes are read from xe_user without ?., so the user element must
            // carry Width, Height, IsInfiniteMax, StartValue, EndValue, MinValue, MaxValue, Tick
            // and Decimal. The default is used only when GetValue returns null for the user text.
            _width = GetValue(xe_user.Attribute("Width").Value, "int") ?? GetValue(xe_default.Attribute("Width").Value, "int");
            _height = GetValue(xe_user.Attribute("Height").Value, "int") ?? GetValue(xe_default.Attribute("Height").Value, "int");
            // For example, user text that GetValue turns into null falls back to the default,
            // while a user value of false is kept, since ?? tests for null, not false.
            _isInfiniteMax = GetValue(xe_user.Attribute("IsInfiniteMax").Value, "bool") ?? GetValue(xe_default.Attribute("IsInfiniteMax").Value, "bool");
            // Settled before the four range fields and Tick, so both the user and default texts
            // below are converted with the user's type whenever the user element gives one.
            _valueType = xe_user.Attribute("ValueType")?.Value ?? xe_default.Attribute("ValueType").Value;
            _startValue = GetValue(xe_user.Attribute("StartValue").Value, ValueType) ?? GetValue(xe_default.Attribute("StartValue").Value, ValueType);
            _endValue = GetValue(xe_user.Attribute("EndValue").Value, ValueType) ?? GetValue(xe_default.Attribute("EndValue").Value, ValueType);
            _minValue = GetValue(xe_user.Attribute("MinValue").Value, ValueType) ?? GetValue(xe_default.Attribute("MinValue").Value, ValueType);
            _maxValue = GetValue(xe_user.Attribute("MaxValue").Value, ValueType) ?? GetValue(xe_default.Attribute("MaxValue").Value, ValueType);
            _tick = GetValue(xe_user.Attribute("Tick").Value, ValueType) ?? GetValue(xe_default.Attribute("Tick").Value, ValueType);
            _type = xe_user.Attribute("Type")?.Value ?? xe_default.Attribute("Type").Value;
            _decimal = GetValue(xe_user.Attribute("Decimal").Value, "int") ?? GetValue(xe_default.Attribute("Decimal").Value, "int");
        }
        #endregion
    }
}
