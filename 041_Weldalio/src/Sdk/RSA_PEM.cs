namespace Weldalio.Sdk {
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Reads an RSA public key in PEM form, as RSAPEMHelper encrypts with it: "PUBLIC KEY"
    /// (X.509 SubjectPublicKeyInfo) or "RSA PUBLIC KEY" (PKCS#1). Anything else throws.
    /// </summary>
    internal static class RSA_PEM {
        public static RSACryptoServiceProvider FromPEM(string pem) {
            string base64 = Regex.Replace(pem ?? string.Empty, @"-----[^-]+-----|\s", string.Empty);
            byte[] der = Convert.FromBase64String(base64);
            using (var reader = new BinaryReader(new MemoryStream(der))) {
                ReadHeader(reader, 0x30);
                // SubjectPublicKeyInfo starts with the algorithm's SEQUENCE; PKCS#1 with the modulus.
                if (der[reader.BaseStream.Position] == 0x30) {
                    int algorithmLength = ReadHeader(reader, 0x30);
                    reader.ReadBytes(algorithmLength);
                    ReadHeader(reader, 0x03);
                    reader.ReadByte(); // unused bits of the BIT STRING
                    ReadHeader(reader, 0x30);
                }
                var parameters = new RSAParameters {
                    Modulus = ReadInteger(reader),
                    Exponent = ReadInteger(reader),
                };
                var rsa = new RSACryptoServiceProvider();
                rsa.ImportParameters(parameters);
                return rsa;
            }
        }

        /// <summary>Reads a DER tag (which must be the expected one) and its length.</summary>
        private static int ReadHeader(BinaryReader reader, byte tag) {
            if (reader.ReadByte() != tag) {
                throw new CryptographicException("不是有效的PEM公钥");
            }
            int length = reader.ReadByte();
            if (length > 0x80) {
                int count = length - 0x80;
                length = 0;
                for (int i = 0; i < count; i++) {
                    length = (length << 8) | reader.ReadByte();
                }
            }
            return length;
        }

        /// <summary>An INTEGER's bytes without the sign byte DER puts before a high first bit.</summary>
        private static byte[] ReadInteger(BinaryReader reader) {
            int length = ReadHeader(reader, 0x02);
            byte[] value = reader.ReadBytes(length);
            int skip = 0;
            while (skip < value.Length - 1 && value[skip] == 0) {
                skip++;
            }
            byte[] trimmed = new byte[value.Length - skip];
            Array.Copy(value, skip, trimmed, 0, trimmed.Length);
            return trimmed;
        }
    }
}
