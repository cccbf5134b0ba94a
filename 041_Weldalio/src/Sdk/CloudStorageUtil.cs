/*
 * Converts between CloudFile objects and the protobuf EntityFile entries exchanged with the cloud
 * store. File names travel as GBK bytes. Drawline and list contents are also wrapped in
 * GarviTiaBase64 text before being GBK-encoded. Every method catches its exceptions, logs them and
 * returns null or an empty list instead of throwing.
 */
using Google.Protobuf;
using Weldalio.Api.Web.IxleNix;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Text;

namespace Weldalio.Sdk
{
    public class CloudStorageUtil
    {
        /// <summary>
        /// FileCloudStorage uses this to choose the remote folder and encoding; Notes has no case
        /// of its own there and takes the default branches.
        /// </summary>
        public enum StorageType
        {
            Normal = 0,
            Drawline = 1,
            Notes = 2,
        }

        public static CloudFile GetDrawlineDownloadFile(EntityFile file)
        {
            try
            {
                // Reverses the upload steps: the Value bytes are read as GBK text and then
                // base64-decoded to raw bytes, while the Id bytes are read as GBK to give the
                // name.
                string content = WeldalioHelper.GbkEncoding.GetString(file.Value.ToByteArray());
                string fileName = WeldalioHelper.GbkEncoding.GetString(file.Id.ToByteArray());
                byte[] byteContent = GarvitiaCloud.GarviTiaBase64Decode(content);
                return new CloudFile() { FileName = fileName, FileByteContent = byteContent };
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError("解析云端返回画线管理文件出错，错误： " + e.ToString());
                return null;
            }
        }

        /// <summary>
        /// Inverse of GetDrawlineDownloadFile: raw bytes are base64-encoded, and that text and the
        /// name are stored as GBK bytes.
        /// </summary>
        public static EntityFile GetDralineUploadFile(CloudFile cloudFile)
        {
            try
            {
                EntityFile entityFile = new EntityFile() { Id = ByteString.CopyFrom(cloudFile.FileName, WeldalioHelper.GbkEncoding) };
                ByteString value = ByteString.CopyFrom(GarvitiaCloud.GarviTiaBase64Encode(cloudFile.FileByteContent), WeldalioHelper.GbkEncoding);
                entityFile.Value = value;
                return entityFile;
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError("画线文件上传到云端转码出错，错误： " + e.ToString());
                return null;
            }
        }

        public static List<T> GetSecurityList<T>(EntityFile file)
        {
            try
            {
                string content = WeldalioHelper.GbkEncoding.GetString(file.Value.ToByteArray());
                byte[] bytes = GarvitiaCloud.GarviTiaBase64Decode(content);
                string json = Encoding.UTF8.GetString(bytes);
                // Cuts everything after the last ']' so trailing bytes after the array are
                // dropped; with no ']' the index is -1, the string becomes empty, fails
                // IsValidJson and an empty list is returned.
                int endIndex = json.LastIndexOf(']');
                json = json.Substring(0, endIndex + 1);
                json = json.Trim();
                if (IsValidJson(json))
                {
                    return JsonHelper.DeserializeObjectByString<List<T>>(json);
                }
                LogHelper.Quote.LogWarn("非法的Json" + json + "，返回空的 List<>");
                return new List<T>();
            }
            catch (Exception e)
            {
                LogHelper.Quote.LogError("期货通App返回的文件JSON转换失败，返回空的 List<>。 " + e.ToString());
                return new List<T>();
            }
        }

        /// <summary>
        /// A bracket check on both ends comes before the full parse, so plain text is rejected
        /// without an exception; only text that looks like an object or array is parsed.
        /// </summary>
        public static bool IsValidJson(string str)
        {
            str = str.Trim();
            if ((str.StartsWith("{") && str.EndsWith("}")) || (str.StartsWith("[") && str.EndsWith("]")))
            {
                try
                {
                    JToken.Parse(str);
                    return true;
                }
                catch (JsonReaderException e)
                {
                    LogHelper.Quote.LogError("IsValidJson JsonReaderException " + e.ToString());
                    return false;
                }
                catch (Exception e)
                {
                    LogHelper.Quote.LogError("IsValidJson Exception " + e.ToString());
                    return false;
                }
            }
            return false;
        }
    }
}
