/*
 * XML helpers on System.Xml types: load and write XML files by folder and file name, and serialize
 * or deserialize classes to and from strings, files, XmlNodes and resources embedded in an
 * assembly.
 */
using System.Xml;
using System.Xml.Serialization;

namespace Weldalio.Context.Tools
{
    public interface IXmlHelper : IWeldalioInterface
    {
        XmlDocument LoadXml(string sPath, string sFileName);

        void WriteXml(string sPath, string sFileName, string content);

        string XmlSerialize<T>(T xmlEntity) where T : class;

        /// <summary>
        /// Takes the folder and the file name apart, like LoadXml and WriteXml, while Deserialize
        /// takes one full path.
        /// </summary>
        T XmlDeserialize<T>(string sPath, string sFileName) where T : class;

        /// <summary>
        ///  反序列化对象
        /// </summary>
        T Deserialize<T>(string filePath) where T : class;

        /// <summary>
        ///  把一个对象序列化到一个xml文件
        /// </summary>
        void Serialize<T>(T obj, string filePath);

        /// <summary>
        /// 将一个类序列化为一个xml字符串
        /// </summary>
        string Serialize<T>(T value) where T : class;

        /// <summary>
        /// 从节点序列化出一个类，最好不要用Entity的类，用不同名称的
        /// </summary>
        T Deserialize<T>(XmlNode node) where T : class;

        /// <summary>
        /// 反序列化内嵌资源的对象
        /// </summary>
        T EmbressedDesrialize<T>(System.Reflection.Assembly this_assembly, string filePath) where T : class;

    }
}
