
/*
 * Supplies this build's news access key string and, for the TCP notification center, a public key
 * in PEM text form with its BEGIN and END lines.
 */
namespace Product.B2B.TalmeTia
{
    public class PublicKeyConfigSpecial : PublicKeysConfig
    {
        public override string NewsAccessKey => "NEWS_ACCESS_KEY_PLACEHOLDER";
        public override string TcpNofificationCenter => @"-----BEGIN PUBLIC KEY-----
MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQC1Gm5jcIAkzG0P7olYuIGpWGhFTD+61U9WCs1Bc0R66lWn7Wtr10Yynvmo/PrPaJ7hNm+pFvoMY3PhUwit1Tt2rXIpZy7iS3vS9fdVMiER0TdNeS6kcyEeY54lCz45rrYXmYO9h/7h7k/TbSTsuojBbx/D5KX6s+xARlXsJthIHwIDAQAB
-----END PUBLIC KEY-----";
    }
}
