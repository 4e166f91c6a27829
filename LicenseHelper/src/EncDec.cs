/*
 * Encrypts a string with AES-256 and signs it with HMAC-SHA256, both keys stretched from one
 * passphrase, into Base64 of IV, ciphertext and 32-byte tag. Decrypt checks that tag first, so
 * both sides must be given the same key.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace LicenseHelper
{
    /// <summary>
    /// Keeps the trial record in the registry: AES with a key derived from the given key, and an
    /// HMAC over the result, so that text made with another key is refused.
    /// </summary>
    public class EncDec
    {
        #region constants

        private static readonly byte[] salt = Encoding.UTF8.GetBytes("ZalvaVan.AudioOutlook");

        #endregion constants

        #region Encryption

        public static string Encrypt(string text, string key)
        {
            using (Aes aes = CreateAes(key, out byte[] macKey))
            {
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(text);
                // The random IV goes in front so Decrypt can read it back, and the tag covers IV
                // and ciphertext alike.
                byte[] data = aes.IV.Concat(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length)).ToArray();
                return Convert.ToBase64String(data.Concat(Sign(data, macKey)).ToArray());
            }
        }

        public static string Decrypt(string text, string key)
        {
            using (Aes aes = CreateAes(key, out byte[] macKey))
            {
                byte[] all = Convert.FromBase64String(text);
                int length = all.Length - 32;
                byte[] data = all.Take(length).ToArray();
                // The shortest valid text is a 16-byte IV and one padded block before the tag:
                // "abc" gives 16 + 16 + 32 = 64 bytes. Anything shorter, or with a wrong tag, is
                // refused.
                if (length < 32 || !Sign(data, macKey).SequenceEqual(all.Skip(length)))
                {
                    throw new CryptographicException("The text was not encrypted with this key.");
                }
                aes.IV = data.Take(16).ToArray();
                byte[] plain = aes.CreateDecryptor().TransformFinalBlock(data, 16, length - 16);
                return Encoding.UTF8.GetString(plain);
            }
        }

        private static Aes CreateAes(string key, out byte[] macKey)
        {
            // Salt and iteration count are fixed, so one key always yields one pair: the first 32
            // derived bytes make the AES key, the next 32 the HMAC key.
            using (Rfc2898DeriveBytes derived = new Rfc2898DeriveBytes(key, salt, 10000))
            {
                Aes aes = Aes.Create();
                aes.Key = derived.GetBytes(32);
                macKey = derived.GetBytes(32);
                return aes;
            }
        }

        private static byte[] Sign(byte[] data, byte[] macKey)
        {
            using (HMACSHA256 hmac = new HMACSHA256(macKey))
            {
                return hmac.ComputeHash(data);
            }
        }

        #endregion Encryption
    }
}
