using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Teldevex.Heureka.BaseLayer.Security
{
    internal static class StringCipher
    {
        //Preconfigured Encryption Parameters
        private const int KeySize = 256;

        private const int DerivationIterations = 1000;

        /// <summary>
        /// Encrypts a string using AES encryption with a given passphrase.
        /// </summary>
        /// <param name="plainText">The string to encrypt.</param>
        /// <param name="passPhrase">The passphrase to use for encryption.</param>
        /// <returns>The salt, IV and cipher text as a Base64 string.</returns>
        public static string EncryptString(string plainText, string passPhrase)
        {
            // Salt and IV is randomly generated each time, but is preprended to encrypted cipher text
            // so that the same Salt and IV values can be used when decrypting.
            var saltStringBytes = Generate256BitsOfRandomEntropy();
            var ivStringBytes = generate128BitsOfRandomEntropy();
            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            using (var password = new Rfc2898DeriveBytes(passPhrase, saltStringBytes, DerivationIterations))
            {
                var keyBytes = password.GetBytes(KeySize / 8);
                using (var symmetricKey = Aes.Create())
                {
                    symmetricKey.BlockSize = 128;
                    symmetricKey.Mode = CipherMode.CBC;
                    symmetricKey.Padding = PaddingMode.PKCS7;
                    symmetricKey.KeySize = KeySize;
                    using (var encryptor = symmetricKey.CreateEncryptor(keyBytes, ivStringBytes))
                    {
                        using (var memoryStream = new MemoryStream())
                        {
                            using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                            {
                                cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                                cryptoStream.FlushFinalBlock();
                                var cipherTextBytes = saltStringBytes;
                                cipherTextBytes = cipherTextBytes.Concat(ivStringBytes).ToArray();
                                cipherTextBytes = cipherTextBytes.Concat(memoryStream.ToArray()).ToArray();
                                return Convert.ToBase64String(cipherTextBytes);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decrypts an encrypted string using the same passphrase used for encryption.
        /// </summary>
        /// <param name="cipherText">The encrypted string to decrypt.</param>
        /// <param name="passPhrase">The passphrase used for encryption.</param>
        /// <returns></returns>
        public static string DecryptString(string cipherText, string passPhrase)
        {
            // Get the complete stream of bytes that represent:
            // [32 bytes of Salt] + [16 bytes of IV] + [n bytes of CipherText]
            var cipherTextWithSaltAndIvBytes = Convert.FromBase64String(cipherText);
            // Get the saltbytes by extracting the first 32 bytes from the cipherTextWithSaltAndIvBytes.
            var saltStringBytes = cipherTextWithSaltAndIvBytes.Take(32).ToArray();
            // Get the IV bytes by extracting the next 16 bytes from the cipherTextWithSaltAndIvBytes.
            var ivStringBytes = cipherTextWithSaltAndIvBytes.Skip(32).Take(16).ToArray();
            // Get the actual cipher text bytes by removing the first 48 bytes from the cipherTextWithSaltAndIvBytes.
            var cipherTextBytes = cipherTextWithSaltAndIvBytes.Skip(48).Take(cipherTextWithSaltAndIvBytes.Length - 48).ToArray();
            using (var password = new Rfc2898DeriveBytes(passPhrase, saltStringBytes, DerivationIterations))
            {
                var keyBytes = password.GetBytes(KeySize / 8);
                using (var symmetricKey = Aes.Create())
                {
                    symmetricKey.BlockSize = 128;
                    symmetricKey.Mode = CipherMode.CBC;
                    symmetricKey.Padding = PaddingMode.PKCS7;
                    symmetricKey.KeySize = KeySize;
                    using (var decryptor = symmetricKey.CreateDecryptor(keyBytes, ivStringBytes))
                    {
                        using (var memoryStream = new MemoryStream(cipherTextBytes))
                        {
                            using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                            {
                                var plainTextBytes = new byte[cipherTextBytes.Length];
                                var decryptedByteCount = cryptoStream.ReadAtLeast(plainTextBytes, plainTextBytes.Length, false);
                                return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Generates 256 bits of random entropy.
        /// </summary>
        /// <returns>32 bytes of random entropy</returns>
        private static byte[] Generate256BitsOfRandomEntropy()
        {
            var randomBytes = new byte[32]; // 32 Bytes will give us 256 bits.
            using (var rngCsp = new RNGCryptoServiceProvider())
            {
                // Fill the array with cryptographically secure random bytes.
                rngCsp.GetBytes(randomBytes);
            }
            return randomBytes;
        }

        /// <summary>
        /// Generates 128 bits of random entropy.
        /// </summary>
        /// <returns>16 bytes of random entropy</returns>
        private static byte[] generate128BitsOfRandomEntropy()
        {
            return RandomNumberGenerator.GetBytes(16);
        }
    }
}
