/*
 * Gives callers encryption, hashing, URL and query-string formatting, GBK encoding, Base64 and
 * JSON parsing through the IAuthProtocolAbility interface. Every method is a one-line pass-through
 * to Cryptography, WeldalioHelper, Convert or System.Text.Json, so its behaviour is exactly that
 * of the helper it calls.
 */
using Weldalio.Core.Protocols;
using Syleren.Identity.Client.Application.Contracts.Request.Interface;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using Weldalio.Util;

namespace Weldalio.Core.Auth.Protocal
{
    public class AuthProtocolAbility : IAuthProtocolAbility
    {
        public string AESDecrypt(string key, string encryptStr, string iv)
        {
            return Cryptography.AESDecrypt(key, encryptStr, iv);
        }

        public T DeserializeObjectByString<T>(string json)
        {
            // Null or empty input returns default(T), which is null for reference types, instead
            // of throwing a JsonException. Property names match ignoring case, so "userid" binds
            // to UserId. A new options object is built on every call.
            return string.IsNullOrEmpty(json) ? default : JsonSerializer.Deserialize<T>(json,new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        public string EncodeUrl(string src)
        {
            return WeldalioHelper.EncodeUrl(src);
        }

        public string HmacSHA256(string message, string secret)
        {
            return Cryptography.HmacSHA256(message, secret);
        }

        public string MakeQueryString(IDictionary<string, string> kvs)
        {
           return WeldalioHelper.MakeQueryString(kvs);
        }

        public byte[] RSAEncrypt(byte[] original_data, System.Security.Cryptography.RSAParameters rsa_parameters, bool is_do_oaep_padding)
        {
            return WeldalioHelper.Encrypt(original_data, rsa_parameters, is_do_oaep_padding);
        }

        public string SHA256Encrypt(string input)
        {
            return Cryptography.SHA256Encrypt(input);
        }

        public byte[] ToGBKBytes(string sourceValue)
        {
            // The text is encoded as GBK rather than UTF-8, so its non-ASCII characters produce
            // different byte sequences than Encoding.UTF8 would.
            return WeldalioHelper.GbkEncoding.GetBytes(sourceValue);
        }

        public string ToHXBase64Encode(byte[] data)
        {
           return Convert.ToBase64String(data);
        }
    }
}
