using System;
using System.Security.Cryptography;
using System.Text;

namespace DavinciConnector
{
    /// <summary>
    /// AES (CBC) with a key derived from the shared key and a per-request salt: the key is
    /// HMAC-SHA256(sharedKey, salt). A body is Base64 of a fresh 16-byte IV followed by the cipher
    /// text of its UTF-8 bytes. Client and server stand-in both use these helpers.
    /// </summary>
    public static class Encryption
    {
        public static string ByteArrayToHexString(byte[] bytes)
        {
            return Convert.ToHexString(bytes).ToLowerInvariant();
        }

        public static byte[] HexStringToByteArray(string hex)
        {
            return Convert.FromHexString(hex);
        }

        public static byte[] NewSalt()
        {
            return RandomNumberGenerator.GetBytes(16);
        }

        public static string Encrypt(byte[] sharedKey, byte[] salt, string text)
        {
            using (Aes aes = CreateAes(sharedKey, salt))
            {
                byte[] iv = RandomNumberGenerator.GetBytes(16);
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), iv);
                byte[] body = new byte[iv.Length + cipher.Length];
                iv.CopyTo(body, 0);
                cipher.CopyTo(body, iv.Length);
                return Convert.ToBase64String(body);
            }
        }

        /// <summary>
        /// Throws a FormatException or CryptographicException when the body was not made by
        /// Encrypt with the same key and salt.
        /// </summary>
        public static string Decrypt(byte[] sharedKey, byte[] salt, string body)
        {
            byte[] bytes = Convert.FromBase64String(body);
            if (bytes.Length < 16)
            {
                throw new CryptographicException("encrypted body too short");
            }
            using (Aes aes = CreateAes(sharedKey, salt))
            {
                byte[] plain = aes.DecryptCbc(bytes.AsSpan(16), bytes.AsSpan(0, 16));
                return Encoding.UTF8.GetString(plain);
            }
        }

        private static Aes CreateAes(byte[] sharedKey, byte[] salt)
        {
            Aes aes = Aes.Create();
            aes.Key = HMACSHA256.HashData(sharedKey, salt);
            return aes;
        }
    }
}
