/*
 * Overrides PublicKeysConfig with a PEM public key block for TcpNofificationCenter and a literal
 * string for NewsAccessKey.
 */
namespace Product.B2B.LorroZa
{
    public class PublicKeyConfigSpecial : PublicKeysConfig
    {
        /// <summary>
        /// The verbatim string keeps the line breaks between the BEGIN and END markers, which the
        /// PEM layout uses.
        /// </summary>
        public override string TcpNofificationCenter => @"-----BEGIN PUBLIC KEY-----
MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDOxp9TuR1mbaRN+Bcby3zdxGUHMWrro2+5ZvldRgOGbijkPEodMgNnVPhrsE8oqWcooG47r6mF47tfOuoJkw69Pyxx0Rk6wI67y4umTKAv9fCiCIfQ/GDVaaPc8j7b3VZfCIKZf/FHG8dCcijcWoFVLYBZ1q2w8DhX90lmhnwwvwIDAQAB
-----END PUBLIC KEY-----";
        public override string NewsAccessKey => "YOUR_NEWS_ACCESS_KEY";
    }
}
