/*
 * Reads and writes XML files in a directory and converts objects to and from XML text with
 * XmlSerializer. LoadXml, WriteXml and XmlDeserialize build the path the same way: create the
 * directory if it is missing, append ".xml" unless the name already contains it, then combine.
 * LoadXml, XmlSerialize and XmlDeserialize catch exceptions, log them through Logger and return an
 * empty document, the text written so far or default(T); WriteXml lets exceptions reach the
 * caller.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Weldalio.Core.Protocols;

namespace Weldalio.Core.Helpers
{
	public class XmlHelper
	{
		/// <summary>
		/// Loads the XML.
		/// </summary>
		/// <param name="sPath">The path.</param>
		/// <param name="sFileName">Name of the s file.</param>
		/// <returns></returns>
		public static XmlDocument LoadXml(string sPath, string sFileName)
		{
		    var doc = new XmlDocument();
		    // With no resolver the document does not fetch external DTDs or entities when loading.
		    doc.XmlResolver = null;
			if (string.IsNullOrWhiteSpace(sPath) || string.IsNullOrWhiteSpace(sFileName))
			{
				return doc;
			}

			try
			{
			    // Loading creates the directory as a side effect even when the file then turns out
			    // not to exist.
			    if (!Directory.Exists(sPath))
			    {
			        Directory.CreateDirectory(sPath);
			    }

			    // Contains, not EndsWith, is checked: "data" becomes "data.xml", but "a.xml.bak"
			    // is kept as it is.
			    if (!sFileName.Contains(".xml"))
			    {
			        sFileName += ".xml";
			    }

			    sFileName = Path.Combine(sPath, sFileName);

			    // A missing file is not an error; the caller gets an empty document.
			    if (File.Exists(sFileName))
			    {
			        doc.Load(sFileName);
			    }
			}
			catch (System.Exception exp)
			{
				Logger.Error(exp.ToString(), true);
			}
			return doc;
		}

		/// <summary>
		/// Writes the XML.
		/// </summary>
		/// <param name="sPath">The path.</param>
		/// <param name="sFileName">Name of the s file.</param>
		/// <returns></returns>
		public static void WriteXml(string sPath, string sFileName, string content)
		{
            // There is no try block here, so IO errors and null arguments reach the caller.
            if (!Directory.Exists( sPath ))
            {
                Directory.CreateDirectory( sPath );
            }

            if (!sFileName.Contains( ".xml" ))
            {
                sFileName += ".xml";
            }
            sFileName = Path.Combine( sPath, sFileName );

            var doc = new XmlDocument();
            doc.XmlResolver = null;
            // Malformed content throws here, after the directory has been created but before
            // anything is saved.
            doc.LoadXml( content );
            doc.Save( sFileName );
		}

		/// <summary>
		/// 把对象序列化XML格式的字符串.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="xmlEntity"></param>
		/// <returns></returns>
		public static string XmlSerialize<T>(T xmlEntity) where T : class 
		{
            StringWriter sw = new StringWriter();
			try
			{
                // The runtime type is used rather than T, so a derived object is serialized with
                // its own members; a null entity throws here and is caught, giving an empty
                // string.
                XmlSerializer xs = new XmlSerializer(xmlEntity.GetType());
                xs.Serialize(sw, xmlEntity);
                sw.Close();
			}
			catch (System.Exception exp)
			{
                Logger.Error(exp.ToString(), true);
            }

			// After a failure this returns whatever text was written before the exception.
			return sw.ToString();
		}

        /// <summary>
        /// 把XML格式的对象 转化为对象.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sPath"></param>
        /// <param name="sFileName"></param>
        /// <returns></returns>
        public static T XmlDeserialize<T>(string sPath, string sFileName) where T : class 
		{
            var entity = default(T);
			if (string.IsNullOrWhiteSpace(sPath) || string.IsNullOrWhiteSpace(sFileName))
			{
				return entity;
			}

			try
			{
                if (!Directory.Exists( sPath ))
                {
                    Directory.CreateDirectory( sPath );
                }

                if (!sFileName.Contains( ".xml" ))
                {
                    sFileName += ".xml";
                }

                sFileName = Path.Combine( sPath, sFileName );
                if (File.Exists( sFileName ))
                {
                    using (var fs = new FileStream( sFileName, FileMode.Open, FileAccess.Read ))
                    {
                        // Deserializes as T itself, unlike XmlSerialize which uses the runtime
                        // type.
                        var xs = new XmlSerializer( typeof( T ) );
                        entity = (T) xs.Deserialize( fs );
                    }
                }
            }
			catch (System.Exception exp)
			{
                Logger.Error(exp.ToString(), true);
            }
            // Null for a blank path or name, a missing file or a failed read.
            return entity;
		}
	}
}
