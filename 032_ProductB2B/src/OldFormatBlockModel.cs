/*
 * XmlSerializer model for block XML. The root element "weldalio" carries a byte version attribute
 * and repeated Block elements. Each Block holds its name, id, change flags and Xn as attributes,
 * plus repeated security child elements with market and code attributes. Both lists start empty,
 * so a document with no Block or security elements still produces empty lists. Because version and
 * id are bytes, values outside 0 to 255 or non-numeric text make deserialization fail.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Product.B2B
{
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [Serializable]
    [DesignerCategory("code")]
    [XmlRootAttribute(Namespace = "", IsNullable = false, ElementName = "weldalio")]
    public class OldFormatBlockModel
    {
        /// <remarks/>
        [XmlElementAttribute("Block")]
        public List<weldalioBlock> Block { get; set; } = new List<weldalioBlock>();

        /// <remarks/>
        [XmlAttributeAttribute()]
        public byte version { get; set; }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class weldalioBlock
    {

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("security")]
        public List<weldalioBlockSecurity> security { get; set; } = new List<weldalioBlockSecurity>();

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string name
        {
            // The XML attribute "name" maps to this property; the element root is "weldalio" with
            // no namespace.
            get;
            set;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte id
        {
            // Stored as a byte, so block ids range from 0 to 255.
            get;
            set;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IsNameChanged
        {
            get;
            set;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsNameChangedSpecified
        {
            // XmlSerializer pairs this with IsNameChanged by the "Specified" suffix. When writing,
            // it emits IsNameChanged only if this is true; when reading, it sets this to true if
            // the attribute was present. Because this defaults to false, a new object is written
            // without IsNameChanged unless this is set.
            get;
            set;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IsSecuritiesChanged
        {
            get;
            set;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsSecuritiesChangedSpecified
        {
            // Works the same way for IsSecuritiesChanged: that attribute is written only when this
            // is true, and reading sets this when the attribute exists.
            get;
            set;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool IsRemove
        {
            get;
            set;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsRemoveSpecified
        {
            // Works the same way for IsRemove: that attribute is written only when this is true,
            // and reading sets this when the attribute exists.
            get;
            set;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Xn
        {
            // A plain string attribute; when null, XmlSerializer omits it from the output.
            get;
            set;
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class weldalioBlockSecurity
    {

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string market
        {
            // Read from the security element's market attribute and omitted on write when null.
            get;
            set;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string code
        {
            // Read from the code attribute and omitted on write when null.
            get;
            set;
        }
    }
}
