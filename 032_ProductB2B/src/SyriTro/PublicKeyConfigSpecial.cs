/*
 * Overrides two keys: NewsAccessKey returns a fixed string, and TcpNofificationCenter returns a
 * PEM public key with CRLF between header, body and footer. Other keys fall back to
 * PublicKeysConfig.
 */
namespace Product.B2B.SyriTro
{
    public class PublicKeyConfigSpecial :PublicKeysConfig
    {
        public override string NewsAccessKey => "YOUR_NEWS_ACCESS_KEY";

        /// <summary>
        ///  TCP消息中心
        /// </summary>
        public override string TcpNofificationCenter => "-----BEGIN PUBLIC KEY-----\r\nMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCNPVhWXkstvqsjMo7K/51SeE5HRM+/ywP9rWxzNT9kfDVCq1np7iSh+7QKefFB7oii8xfOwFqMA9IZOVbZz/dXmPvMcdOk7qwbDOgno+Sq27z+wN+gyc7jKlPvVMVN15QUCyO/LV/SshdoZ51eWvGro/FWkRTITt94iShSWW0+RQIDAQAB\r\n-----END PUBLIC KEY-----";
    }
}
