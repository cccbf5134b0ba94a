/*
 * Supplies this product's PEM public keys through PublicKeysConfig overrides. The notification
 * center key and the watch-list key are fixed strings, and the news access key is overridden as
 * well.
 */
namespace Product.B2B.DormeRen
{
    public class PublicKeyConfigSpecial : PublicKeysConfig
    {
        public override string NewsAccessKey => "";
        /// <summary>
        /// PEM text with \r\n breaks around a single base64 body; the header and footer lines must
        /// stay intact for a PEM parser to read it.
        /// </summary>
        public override string TcpNofificationCenter => "-----BEGIN PUBLIC KEY-----\r\n" +
                            "MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCnGD6eDf95XHrGiofTYxor6bLfIt2Yrt9ih+p36KDhGJsggxfcaRuE90KHQZlviOzn4HBVVQL8t6zXohs1A+PrKjNaCrT/JVIftLoA3vTLONU8SjEwveY98hVOe+JLn+Y1QW2hQiv7PnyVXVmCl8TU9aMEMd6aD9Tnevbh+9EQrQIDAQAB" +
                            "\r\n-----END PUBLIC KEY-----";
        /// <summary>
        /// Held in a private readonly field and exposed only through the WatchList override below.
        /// </summary>
        private readonly string TestWatchListPubKey = "-----BEGIN PUBLIC KEY-----\r\n" +
            "MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCFDEXUVoPMYxWs6g8Zcq1ElX9JAs050J9SOKbLTnOoMvcNqNUVBsJKoE/xqUPyEVoLKPd2TzD1dom6WXTqKUBPgAQGx4D7A4BAFX4HzjwhQtyqTitX7BCG/pd7pODeZ2sPF12gfWXYe4Srmg+MjMi3yrdfpQw1lYC77iYfOXv0bQIDAQAB" +
            "\r\n-----END PUBLIC KEY-----";
        public override string WatchList { get { return TestWatchListPubKey; } }
    }
}
