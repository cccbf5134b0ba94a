/*
 * Supplies this product's public key settings as fixed strings.
 */
namespace Product.B2B.DalteNo
{
    /// <summary>
    /// 公开密钥配置
    /// </summary>
    public class PublicKeyConfigSpecial : PublicKeysConfig
    {
        public override string NewsAccessKey => "";
        /// <summary>
        /// A PEM public key held in one string, its header, body and footer separated by CRLF
        /// pairs; keep those breaks when editing it.
        /// </summary>
        public override string TcpNofificationCenter => "-----BEGIN PUBLIC KEY-----\r\nMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCIIm1tIwoS7P8CnDgC5Cjv/EIC+H8ZaD/Q3t6YxnBeOFc+svnSYeP75lOKOK8rTqr/ptxve8mDCS5w5iu/6REyWw/P19+XIVNSW5kzV01a+b/CfclhF5kogpJ0baUWCEZsKsoxuyyqFcRdDodaw7cZguJQz5zKn4lXOFS+u1EyJQIDAQAB\r\n-----END PUBLIC KEY-----";
    }
}
