/*
 * Lists the encoding, hashing, encryption, query-building and deserialization helpers that
 * protocol classes need, so they don't depend on any particular implementation of them.
 */
using System.Collections.Generic;
using System.Security.Cryptography;

namespace Syleren.Identity.Client.Application.Contracts.Request.Interface;

/// <summary>
/// 协议相关接口
/// </summary>
public interface IAuthProtocolBase
{
    byte[] ToGBKBytes(string sourceValue);
    byte[] RSAEncrypt(byte[] original_data, RSAParameters rsa_parameters, bool is_do_oaep_padding);

    string EncodeUrl(string src);

    string ToHXBase64Encode(byte[] data);

    string MakeQueryString(IDictionary<string, string> kvs);

    string AESDecrypt(string key, string encryptStr, string iv);

    string SHA256Encrypt(string input);
    string HmacSHA256(string message, string secret);

    T DeserializeObjectByString<T>(string json);
}
