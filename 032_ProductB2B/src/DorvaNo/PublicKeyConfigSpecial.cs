/*
 * Holds this product's fixed news access key and notification public key strings.
 */
namespace Product.B2B.DorvaNo
{
    /// <summary>
    /// 公开密钥配置
    /// </summary>
    public class PublicKeyConfigSpecial : PublicKeysConfig
    {
        public override string NewsAccessKey => "YOUR_NEWS_ACCESS_KEY";
        /// <summary>
        /// PEM text with CRLF between header, key body and footer; keep that layout when editing.
        /// </summary>
        public override string TcpNofificationCenter => "-----BEGIN PUBLIC KEY-----\r\nMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDJWtcE/yYXRu3H6PL5kiWbYs8A8k+f6UhT/sm23JFlxtXHgzCW09sVCJdOlcx8DvUOowHQLP6h5xjgyf3ayqdCobLjw0gKmnkjZ3LkydjBtPPCL4eQj+JrzEgV2dHvfYl6ot/FUA48wLDKVzbfJx/4mGXSDMTJlc4OUoiuP31TgQIDAQAB\r\n-----END PUBLIC KEY-----";
    }
}
