/*
 * Builds the client-side encryption on the IAuthProtocolBase primitives. EncryptString runs a
 * value through GBK bytes, RSA with the given key, ToHXBase64Encode and EncodeUrl. For passwords
 * the salt is unmasked from the salt response, the password is passed with it to HmacSHA256, the
 * result is masked with a hash of Dsv, and EncryptString finishes it.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Syleren.Identity.Client.Application.Contracts.Request.Response;
using Syleren.Identity.Client.Application.Contracts.Response;

namespace Syleren.Identity.Client.Application.Contracts.Request.Interface
{
    public interface IAuthProtocolAbility:IAuthProtocolBase
    {
    }

    /// <summary>
    /// The steps built on the IAuthProtocolBase primitives; extension methods, because the
    /// net48 runtime has no default interface methods.
    /// </summary>
    public static class AuthProtocolAbilityExtensions
    {
        // 这个方法是算法加密的流程：取字符串的GBK编码byte[]值 ->加密->Byte[]值 -》Base64编码 -》将base64编码进行特殊化处理
        public static string EncryptString(this IAuthProtocolAbility ability, string value, RSAParameters rsa)
        {
            //取字符串的GBK编码byte[]值   
            var enGbk = ability.ToGBKBytes(value);
            var enResultDataArr = ability.RSAEncrypt(enGbk, rsa, false);
            var enBase64 = ability.ToHXBase64Encode(enResultDataArr);
            var encodedString = ability.EncodeUrl(enBase64);
            return encodedString;
        }

        public static string EncryptPasswordWidthSalt(this IAuthProtocolAbility ability, string password, string crnd, AuthSaltResponse saltRsp,
            AuthPublicKeyInfo public_key)
        {
            // Key for unmasking the salt: the hash of the client random followed by Dsk.
            var result = ability.SHA256Encrypt(crnd+saltRsp.Result.Dsk);

            // Ssv is base64; its decoded bytes are read as ASCII text before the XOR.
            var ssv = Convert.FromBase64String(saltRsp.Result.Ssv);

            var ssvConvertString = System.Text.Encoding.ASCII.GetString(ssv);

            // The hash string must be at least as long as the decoded Ssv for the XOR.
            var handleXOR = Helpers.HandleXOR(ssvConvertString, result);
            var sArr1 = handleXOR.Split(new[] {'$'}, StringSplitOptions.RemoveEmptyEntries);

            var salt = string.Empty;

            // The unmasked text is split on $, and the last piece holding = sets the salt;
            // "a=1$salt=xy" gives "xy".
            foreach (var innerString in sArr1)
            {
                if (innerString.Contains("="))
                {
                    salt = innerString.Split(new[] {'='}, StringSplitOptions.RemoveEmptyEntries)[1];
                }
            }
            // No piece with = means no salt, which is reported as ArithmeticException.
            if (string.IsNullOrEmpty(salt))
            {
                throw new ArithmeticException("Salt Arithmetic error");
            }
            var passwordEncoded = ability.HmacSHA256(password, salt);
            return ability.SecondEncryptPasswordWidthSalt(passwordEncoded,saltRsp.Result.Dsv, public_key);
        }

        public static string SecondEncryptPasswordWidthSalt(this IAuthProtocolAbility ability, string password, string dsv, AuthPublicKeyInfo public_key)
        {
            // Second mask: the HmacSHA256 result is XORed with a hash of Dsv, then its ASCII bytes
            // are base64-encoded and passed to EncryptString.
            var result = ability.SHA256Encrypt(dsv);
            password = Helpers.HandleXOR(password, result);
            var byteArr = Encoding.ASCII.GetBytes(password);
            var base64 = Convert.ToBase64String(byteArr);
            return ability.EncryptString(base64, public_key.Parameters);
        }
    }
}
