/*
 * Encrypts a byte array of any length with an RSA key given as PEM text. It splits the input into
 * chunks small enough for one RSA block, encrypts each chunk and joins the ciphertext blocks in
 * order. Any failure is rethrown as a plain Exception whose message carries the original
 * exception's text.
 */
namespace Weldalio.Sdk {
    using System;
    using System.IO;
    using System.Security.Cryptography;

    public static class RSAPEMHelper {
        public static byte[] EncryptPEM(byte[] original_data, string keydata, bool is_do_oaep_padding) {
            try {
                byte[] result;
                using (RSACryptoServiceProvider rsa = RSA_PEM.FromPEM(keydata)) {
                    // 11 bytes is the PKCS#1 v1.5 padding overhead, e.g. a 1024-bit key gives
                    // 117-byte chunks; OAEP with SHA-1 needs 42 bytes (2 * 20 + 2), so chunks are
                    // smaller with OAEP on.
                    int bufferSize = rsa.KeySize / 8 - (is_do_oaep_padding ? 42 : 11);
                    byte[] buffer = new byte[bufferSize];
                    // Each ciphertext block is KeySize/8 bytes long whatever the chunk length. For
                    // example, 300 bytes under a 1024-bit key without OAEP are read as chunks of
                    // 117, 117 and 66 bytes, giving 3 * 128 = 384 output bytes. Empty input leaves
                    // the loop at once and returns an empty array.
                    using (MemoryStream input_stream = new MemoryStream(original_data), output_stream = new MemoryStream()) {
                        while (true) {
                            //按照指定大小从明文数据流读取明文数据
                            int read_size = input_stream.Read(buffer, 0, bufferSize);
                            if (read_size <= 0) { //如果没数据读了，就退出循环
                                break;
                            }

                            //如果数据长度不足指定长度且大于0，则新建一个字节数组，并将读取到的数据全部复制到该字节数组里，之后才传给加密方法(因为不满指定长度时读取到的是后面的空字节，而padding过程会需要把后面的空字节也当成有效字节加密)
                            byte[] temp = new byte[read_size];
                            Array.Copy(buffer, 0, temp, 0, read_size);

                            //将实际读取大小的明文数据传给加密方法
                            byte[] enBytes = rsa.Encrypt(temp, is_do_oaep_padding);
                            //写入加密后的数据到加密后的数据流
                            output_stream.Write(enBytes, 0, enBytes.Length);
                        }
                        result = output_stream.ToArray();
                    }
                    rsa.Clear();
                }
                return result;
            }
            catch (Exception x) {
                // Callers receive only the base Exception type, with the inner exception's
                // ToString text folded into the message rather than set as InnerException.
                throw new Exception("使用PEM进行加密时发生异常,异常信息:" + x.ToString());
            }
        }
    }
}
