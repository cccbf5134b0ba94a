/*
 * Supplies this product's news access key and the PEM notification center key through
 * PublicKeysConfig overrides. WatchList is not overridden, so it keeps the base value.
 */
namespace Product.B2B.GaldaTia
{
    public class PublicKeyConfigSpecial : PublicKeysConfig
    {
        public override string NewsAccessKey => "YOUR_NEWS_ACCESS_KEY";
        /// <summary>
        /// PEM text: header, one base64 body and footer joined with \r\n; keep the header and
        /// footer exact when the key is replaced.
        /// </summary>
        public override string TcpNofificationCenter => "-----BEGIN PUBLIC KEY-----\r\n" +
            "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAjknyXi+1Jnonj/GQzOJaNw5XDj8xyqN/FijOIK+/z535fHRkT8fhnXXzHreXdQQwruecjY0gp1ltp8FsNqUnme1nDeyxc/NhuOnAQukzwFzUOwxSLls4XDon1Aq+Gse6FaQb0nSCdftTpAWmttRtAHESpdqtOJaWA90xH0lAc8h6N8avAQWZ+RXRb36/KQUCUA30O300eZgbKYg5cezf88c0BUj8w6wBfYvyNNGx5NDmQcIEHOS2vNK8UrGF6w3tvskg3n8XNk3xP1UzUKei41qS7aq8ioBuAp48Bwd7vOLLLccYCU1hQvkRdYpL3ry65W6YQOPCjxXHdZ1k/MS+KQIDAQAB" +
            "\r\n-----END PUBLIC KEY-----";
    }
}
