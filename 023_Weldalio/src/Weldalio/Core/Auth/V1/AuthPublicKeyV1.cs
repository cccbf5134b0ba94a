/*
 * Loads RSA public key data from an authentication center XML response and converts it for .NET
 * cryptography. The loader reads an error element for ErrorMessage and ErrorCode, then reads
 * version, key, modulus and exponent strings from a second element. Any failure during loading
 * surfaces as BadImageFormatException. ExportRSAParameters turns the modulus and exponent hex
 * strings into bytes.
 */
using System.Security.Cryptography;
using System.Xml.Linq;
using App.Text;

namespace Weldalio.Core.Auth.V1
{
    public class AuthPublicKeyV1 : Interfaces.Auth.IAuthPublicKey
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int errorCode;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string errorMessage;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string rsaVersion;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string publicKey;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string modulus;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string publicExponent;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private XElement importedElement;
        /// <summary>
        /// Instances come only from LoadFromAuthCenterResponse.
        /// </summary>
        private AuthPublicKeyV1()
        {

        }

        /// <summary>
        /// 生成的公钥xml文档
        /// </summary>
        /// <returns></returns>
        public XElement ExportToXml()
        {
            XElement ret = new XElement(StringTable.GetString527());
            ret.Add(ImportedElement);
            return ret;
        }

        /// <summary>
        /// 生成的.NET RSA 密钥
        /// </summary>
        /// <returns></returns>
        public RSAParameters ExportRSAParameters()
        {
            // Only Modulus and Exponent are set, so the result holds a public key alone; an empty
            // string gives a zero-length array.
            var p = new RSAParameters
            {
                Modulus = HexStringToBytes(Modulus),
                Exponent = HexStringToBytes(PublicExponent)
            };
            return p;
        }

        /// <summary>
        /// 是否是错误的公钥
        /// </summary>
        public bool IsBad => ErrorCode < 0;
        public int ErrorCode
        {
            get => errorCode;
            set => errorCode = value;
        }
        public string ErrorMessage
        {
            get => errorMessage;
            set => errorMessage = value;
        }
        public string RsaVersion
        {
            get => rsaVersion;
            set => rsaVersion = value;
        }
        public string PublicKey
        {
            get => publicKey;
            set => publicKey = value;
        }
        public string Modulus
        {
            get => modulus;
            set => modulus = value;
        }
        public string PublicExponent
        {
            get => publicExponent;
            set => publicExponent = value;
        }

        /// <summary>
        /// 16进制字符串转为Byte数组
        /// </summary>
        /// <param name="hex_string"></param>
        /// <returns></returns>
        public static byte[] HexStringToBytes(string hex_string)
        {
            string hex_string_even = hex_string;
            if (hex_string_even.Length % 2 != 0)
                hex_string_even = StringTable.Text62() + hex_string_even;
            int count = hex_string_even.Length / 2;

            var ret = new byte[count];
            for (int i = 0; i < hex_string_even.Length / 2; i++)
            {
                ret[i] = System.Convert.ToByte(hex_string_even.Substring(i * 2, 2), 16);
            }
            return ret;
        }

        public XElement ImportedElement
        {
            get => importedElement;
            set => importedElement = value;
        }

        public static AuthPublicKeyV1 LoadFromAuthCenterResponse(string authCenterResponse)
        {
            try
            {
                AuthPublicKeyV1 ret = new AuthPublicKeyV1();
                var fileString = XElement.Parse(authCenterResponse);
                ret.ImportedElement = fileString;
                XElement errInfo = fileString.Element(StringTable.GetString518());
                ret.ErrorMessage = errInfo.Attribute(StringTable.GetString519()).Value;
                int tmpErrorCode = 0;
                // An error code that does not parse leaves 0, so IsBad stays false. Unlike
                // AuthPassportV1, loading goes on even for a negative code, which means the key
                // element must still be present.
                if (int.TryParse(errInfo.Attribute(StringTable.Text80()).Value, out tmpErrorCode))
                    ret.ErrorCode = tmpErrorCode;

                XElement rsaInfo = fileString.Element(StringTable.GetString520());
                // A missing attribute becomes an empty string instead of throwing, but a missing
                // element makes rsaInfo null, and that throws.
                ret.RsaVersion = rsaInfo.Attribute(StringTable.GetString528())?.Value ?? string.Empty;
                ret.PublicKey = rsaInfo.Attribute(StringTable.GetString529())?.Value ?? string.Empty;
                ret.Modulus = rsaInfo.Attribute(StringTable.GetString530())?.Value ?? string.Empty;
                ret.PublicExponent = rsaInfo.Attribute(StringTable.GetString531())?.Value ?? string.Empty;
                return ret;
            }
            catch (System.Exception)
            {
                // Malformed XML, a missing error element, a missing key element or any other
                // failure all become BadImageFormatException, and the original exception is not
                // kept as its inner exception.
                throw new System.BadImageFormatException();
            }
        }
    }
}
