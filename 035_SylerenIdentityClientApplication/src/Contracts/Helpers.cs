/*
 * Small shared helpers: a seconds offset, a random digit code, a per-character XOR used by the
 * password masking steps, and the input check the protocol methods run before building requests.
 */
using Syleren.Identity.Client.Application.Contracts.Request;
using System;
using System.Security.Cryptography;
using System.Text;

namespace Syleren.Identity.Client.Application.Contracts
{
    public static class Helpers
    {
        public static long DateTimeToUnixTimeStamp(DateTime date_time)
        {
            // Counts from 1970-01-01 08:00 UTC; DateTime subtraction uses raw ticks whatever the
            // Kind, so 1970-01-01 09:00 gives 3600 and earlier times give negative values.
            var start = new DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
            return (long)(date_time - start).TotalSeconds;
        }

        /// <summary>
        /// Returns 18 digits as nine pairs whose leading digits run 1 to 9; for example, i = 1 with
        /// byte 57 gives "17".
        /// </summary>
        public static string GetCord()
        {
            var sb = new StringBuilder();
            using var rng = RandomNumberGenerator.Create();
            var digit = new byte[1];
            for (int i = 1; i < 10; i++)
            {
                // Step i yields a value from i*10 to i*10+9; bytes from 250 up are drawn again so
                // each last digit is equally likely.
                do rng.GetBytes(digit); while (digit[0] >= 250);
                sb.Append(i * 10 + digit[0] % 10);
            }

            return sb.ToString();
        }

        public static string HandleXOR(string msg, string key)
        {
            var msg_len = msg.Length;
            var key_len = key.Length;
            if (msg_len > 0 && key_len > 0)
            {
                byte[] content = new byte[msg.Length];
                for (int i = 0; i < msg_len; i++)
                {
                    // The key is indexed like msg, so it must be at least as long; 'A' (65) ^ 'a'
                    // (97) gives 32, a space.
                    content[i] = Convert.ToByte(msg[i] ^ key[i]);
                }
                var result = Encoding.ASCII.GetString(content);
                return result;
            }
            return "";
        }

        public static void Validate<T>(T req) where T:class
        {
            if (req is null)
            {
               throw new ArgumentNullException(nameof(req));
            }
            // Objects other than requests pass once they are non-null.
            if (!(req is AuthRequestBase authRequestBase))
            {
                return;
            }
            authRequestBase.Validate();
        }
    }
}
