using System.Security.Cryptography;
using System.Xml.Linq;

namespace Weldalio.Core.Interfaces.Auth
{
    /// <summary>
    /// Server RSA public key as strings, with conversion to RSAParameters for
    /// System.Security.Cryptography.
    /// </summary>
    public interface IAuthPublicKey
    {
        XElement ExportToXml();

        /// <summary>
        /// 转成B2对象
        /// </summary>
        RSAParameters ExportRSAParameters();

        /// <summary>
        /// Signals a key that failed to import; ErrorCode and ErrorMessage give the cause.
        /// </summary>
        bool IsBad { get; }

        int ErrorCode { get; set; }

        string ErrorMessage { get; set; }

        /// <summary>
        /// 公钥的版本
        /// </summary>
        string RsaVersion { get; set; }

        /// <summary>
        /// 公钥结构中的公钥
        /// </summary>
        string PublicKey { get; set; }

        /// <summary>
        /// 公钥结构中的模
        /// </summary>
        string Modulus { get; set; }

        /// <summary>
        /// 公钥结构中的公钥指数
        /// </summary>
        string PublicExponent { get; set; }

        /// <summary>
        /// 导入的收到的公钥节点
        /// </summary>
        XElement ImportedElement { get; set; }

    }
}
