using System.Security.Cryptography;

namespace Weldalio.Sdk
{
    /// <summary>
    /// An RSA public-key encoder that holds its key (the B2B watch list's V3 requests encode their sensitive
    /// parameters with it): the key is PEM text (<c>is_pem</c>, as the products' public-key configurations give
    /// them) or the framework's XML key form; a missing or broken key throws when the encoder is made.
    /// <see cref="Encode"/> encrypts with PKCS#1 v1.5 padding.
    /// </summary>
    public class RSA
    {
        private readonly string _key;
        private readonly bool _is_pem;

        public RSA(string key, bool is_pem)
        {
            _key = key;
            _is_pem = is_pem;
            using (CreateProvider()) { }
        }

        public byte[] Encode(byte[] data)
        {
            if (_is_pem)
                return RSAPEMHelper.EncryptPEM(data, _key, false);
            using (var rsa = CreateProvider())
                return rsa.Encrypt(data, false);
        }

        private RSACryptoServiceProvider CreateProvider()
        {
            if (_is_pem)
                return RSA_PEM.FromPEM(_key);
            var rsa = new RSACryptoServiceProvider();
            rsa.FromXmlString(_key);
            return rsa;
        }
    }
}
