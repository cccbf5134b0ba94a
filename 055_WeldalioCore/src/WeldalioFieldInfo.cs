/*
 * Carries one field's metadata: its multilingual name and value type. A new instance has both
 * null, which QuoteField.DisplayName turns into an empty name.
 */
using System;

namespace Weldalio.Core{
    public class WeldalioFieldInfo
    {
         private MuiString _name;
        public MuiString Name
        {
            get {
                return _name;
            }
            set {
                _name = value;
            }
        }
       

        private Type _valueType;

        public Type ValueType
        {
            get { return _valueType; }
            set { _valueType = value; }
        }
    }
}
