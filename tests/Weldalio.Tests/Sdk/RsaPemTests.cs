using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>
    /// The device id is encrypted with a PEM public key (RSAPEMHelper over RSA_PEM): a key in either
    /// PEM form is read, and text longer than one RSA block is encrypted block by block.
    /// </summary>
    public class RsaPemTests
    {
        private static byte[] Der(byte tag, byte[] content)
        {
            var head = new List<byte> { tag };
            if (content.Length < 0x80) head.Add((byte)content.Length);
            else { head.Add(0x82); head.Add((byte)(content.Length >> 8)); head.Add((byte)content.Length); }
            return head.Concat(content).ToArray();
        }

        private static byte[] Integer(byte[] value) => Der(0x02, (value[0] & 0x80) != 0 ? new byte[] { 0 }.Concat(value).ToArray() : value);

        private static byte[] Encrypt(string pem, byte[] data)
        {
            var helper = typeof(Weldalio.Context.IWeldalioInterface).Assembly.GetType("Weldalio.Sdk.RSAPEMHelper", true);
            return (byte[])helper.GetMethod("EncryptPEM").Invoke(null, new object[] { data, pem, false });
        }

        [Fact]
        public void BothPemFormsEncryptForThePrivateKey()
        {
            using (var rsa = new RSACryptoServiceProvider(1024))
            {
                var p = rsa.ExportParameters(false);
                byte[] pkcs1 = Der(0x30, Integer(p.Modulus).Concat(Integer(p.Exponent)).ToArray());
                byte[] algorithm = Der(0x30, new byte[] { 0x06, 0x09, 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x01, 0x01, 0x05, 0x00 });
                byte[] spki = Der(0x30, algorithm.Concat(Der(0x03, new byte[] { 0 }.Concat(pkcs1).ToArray())).ToArray());
                byte[] text = Encoding.ASCII.GetBytes(new string('7', 200));

                foreach (var pem in new[]
                {
                    "-----BEGIN RSA PUBLIC KEY-----\r\n" + Convert.ToBase64String(pkcs1) + "\r\n-----END RSA PUBLIC KEY-----",
                    "-----BEGIN PUBLIC KEY-----\r\n" + Convert.ToBase64String(spki) + "\r\n-----END PUBLIC KEY-----",
                })
                {
                    byte[] sealedText = Encrypt(pem, text);
                    Assert.Equal(256, sealedText.Length);
                    byte[] opened = rsa.Decrypt(sealedText.Take(128).ToArray(), false).Concat(rsa.Decrypt(sealedText.Skip(128).ToArray(), false)).ToArray();
                    Assert.Equal(text, opened);
                }
                Assert.ThrowsAny<Exception>(() => Encrypt("-----BEGIN PUBLIC KEY-----\r\n<none>\r\n-----END PUBLIC KEY-----", text));
            }
        }
    }
}
