/*
 * A singleton that routes XML work to three static helpers, chosen by what the caller supplies.
 * Members taking a path and a file name as two arguments go to Weldalio.Core.Helpers.XmlHelper.
 * Members taking one file path, or an Assembly plus a path, go to
 * Weldalio.Util.XmlSerializeMethods. The string and XmlNode overloads go to XmlExtension.
 */
using Weldalio.Util;
using System.Reflection;
using System.Xml;

namespace Weldalio.Context.Tools
{
    /// <summary>
    /// 将功能还原到系统sdk中
    /// </summary>
    class XmlHelper : Singleton<XmlHelper>, IXmlHelper
    {
        /// <summary>
        /// The path and file name are passed as two separate strings. XmlDeserialize takes them the
        /// same way.
        /// </summary>
        public XmlDocument LoadXml(string sPath, string sFileName)
        {
            return Weldalio.Core.Helpers.XmlHelper.LoadXml(sPath, sFileName);
        }

        public void WriteXml(string sPath, string sFileName, string content)
        {
            Weldalio.Core.Helpers.XmlHelper.WriteXml(sPath, sFileName, content);
        }

        /// <summary>
        ///     xml序列化
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="xmlEntity">xml实体</param>
        /// <returns>序列化后的字符串</returns>
        public string XmlSerialize<T>(T xmlEntity)
            where T : class
        {
            // Uses Weldalio.Core.Helpers.XmlHelper. The Serialize and Deserialize members below use
            // XmlSerializeMethods or XmlExtension.
            return Weldalio.Core.Helpers.XmlHelper.XmlSerialize(xmlEntity);
        }

        /// <summary>
        ///     xml反序列化为实体对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sFileName">xml文件</param>
        /// <returns>实体对象</returns>
        public T XmlDeserialize<T>(string sPath, string sFileName)
            where T : class
        {
            return Weldalio.Core.Helpers.XmlHelper.XmlDeserialize<T>(sPath, sFileName);
        }

        /// <summary>
        /// Takes a single file path. A bare null argument matches this overload and the XmlNode one
        /// equally and will not compile, so cast it to string or XmlNode.
        /// </summary>
        public T Deserialize<T>(string filePath) where T : class
        {
            return Weldalio.Util.XmlSerializeMethods.Desrialize<T>(filePath);
        }

        /// <summary>
        /// Writes to a file path and returns nothing. The one-argument overload below returns the
        /// serialized text instead.
        /// </summary>
        public void Serialize<T>(T obj, string filePath)
        {
            Weldalio.Util.XmlSerializeMethods.Serializer<T>(obj, filePath);
        }
        /// <summary>
        /// Requires T to be a class, unlike the file-writing overload above, which has no
        /// constraint.
        /// </summary>
        public string Serialize<T>(T value) where T : class
        {
            return XmlExtension.Serialize<T>(value);
        }

        public T Deserialize<T>(XmlNode node) where T : class
        {
            return XmlExtension.Deserialize<T>(node);
        }

        /// <summary>
        /// The caller supplies the Assembly, and it is passed on to the helper together with
        /// filePath.
        /// </summary>
        public T EmbressedDesrialize<T>(System.Reflection.Assembly this_assembly, string filePath) where T : class
        {
            return Weldalio.Util.XmlSerializeMethods.EmbressedDesrialize<T>(this_assembly, filePath);
        }
    }
}
