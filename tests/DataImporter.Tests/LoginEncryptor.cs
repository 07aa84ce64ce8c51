using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace DataImporter.Tests
{
    /// <summary>
    /// Test side only: the inverse of CfgParser's decryption (Decrypt, ascend, dePepper), so that a
    /// test can give the importer an encrypted Windchill login.
    /// </summary>
    internal static class LoginEncryptor
    {
        /// <summary>marker: '-' for a login name, '!' for a password.</summary>
        public static string Encrypt(string plain, char marker)
        {
            string peppered = string.Concat(plain.Select(c => c + "x"));
            // ascend takes the odd positions below (length - markers) as the passphrase, so it is
            // one character shorter than the cipher text.
            int length = Cipher(peppered, "p").Length - 1;
            string passphrase = new string(Enumerable.Range(0, length).Select(i => (char)('a' + i % 26)).ToArray());
            string cipher = Cipher(peppered, passphrase);
            var stored = new StringBuilder().Append(marker);
            for (int i = 0; i < length; i++)
                stored.Append(cipher[i]).Append(passphrase[i]);
            return stored.Append(cipher.Substring(length)).ToString();
        }

        private static string Cipher(string text, string passphrase)
        {
            var random = new Random();
            byte[] salt = new byte[32], iv = new byte[32];
            random.NextBytes(salt);
            random.NextBytes(iv);
            using (var key = new Rfc2898DeriveBytes(passphrase, salt, 1000))
            using (var rijndael = new RijndaelManaged { BlockSize = 256, Mode = CipherMode.CBC, Padding = PaddingMode.PKCS7 })
            using (ICryptoTransform encryptor = rijndael.CreateEncryptor(key.GetBytes(32), iv))
            {
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(salt.Concat(iv).Concat(encryptor.TransformFinalBlock(bytes, 0, bytes.Length)).ToArray());
            }
        }
    }
}
