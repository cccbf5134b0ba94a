/*
 * Key settings for the CyraRio edition. Each key is returned as PEM text, built by joining string
 * literals that keep their CRLF breaks and leading spaces. WatchList picks the test or production
 * key from ProductEditionConfig.IsTestEnvironment, read on every get. TcpNofificationCenter
 * returns the production key whatever the environment.
 */
using Weldalio.Sdk;

namespace Product.B2B.CyraRio
{
    public class PublicKeyConfigSpecial : PublicKeysConfig
    {
        public override string TcpNofificationCenter => ProductionWatchList;

        string TestWatchList { get => "  -----BEGIN PUBLIC KEY-----\r\n" +
                    "                    MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCHm31V9CTC9qQSWr5mKIJ9buHm8yvOmaCx6QrueNQRe65gvTnlhmK97XNl28A4RgEIETrbInWcFftw8rtMOBXOqu33zTQWtVS1dw3Kb/+CcAAdAsI602K5B4N14BGFnKYHrz/xjNplkkgXJ2xP98QogWMzK38uRcGVFs2e9NZKZwIDAQAB\r\n" +
                "                -----END PUBLIC KEY-----"; }
        string ProductionWatchList { get => "  -----BEGIN PUBLIC KEY-----\r\n" +
                    "                    MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQC9NSejEkEWCGDYDQ1y+yYGgKwK56UdKhrpYRYjfwejxHDPa5WBuEC0j9ie/AjJU+Qm0tMFUjEYnb1emp/YgfPe2WKL9bEa5rJuNwR50AkJoqKtU7zct/wkX/a1TD11PKOU1ebARUgDLjs6Wp5yyU7h0LHfuIrCRUBDfkMDsphTxwIDAQAB\r\n" +
                "                -----END PUBLIC KEY-----"; }

        /// <summary>
        /// The environment flag is checked on each read, so a change to it takes effect the next
        /// time this property is read.
        /// </summary>
        public override string WatchList
        {
            get
            {
                if (ProductEditionConfig.IsTestEnvironment)
                {
                    return TestWatchList;
                }

                return ProductionWatchList;
            }
        }

        public override string NewsAccessKey => "<NEWS_ACCESS_KEY>";
    }
}
