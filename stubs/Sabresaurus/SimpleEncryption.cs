// Stand-in for Sabresaurus PlayerPrefsExtensions' SimpleEncryption (outside library): real AES encryption with a key derived from a fixed passphrase; Base64 text holding a random IV and the ciphertext.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Sabresaurus.PlayerPrefsExtensions
{
    public static class SimpleEncryption
    {
        const string PASSPHRASE = "PlayerPrefsExtensions.SimpleEncryption";
        static readonly byte[] SALT = Encoding.UTF8.GetBytes("SimpleEncryption.Salt");
        static byte[] s_key;

        static byte[] Key
        {
            get {
                if (s_key == null) s_key = Rfc2898DeriveBytes.Pbkdf2(PASSPHRASE, SALT, 10000, HashAlgorithmName.SHA256, 32);
                return s_key;
            }
        }

        public static string EncryptString(string sourceString)
        {
            using (Aes aes = Aes.Create()) {
                aes.Key = Key;
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(sourceString ?? "");
                byte[] cipher = aes.EncryptCbc(plain, aes.IV);
                byte[] all = new byte[aes.IV.Length + cipher.Length];
                Buffer.BlockCopy(aes.IV, 0, all, 0, aes.IV.Length);
                Buffer.BlockCopy(cipher, 0, all, aes.IV.Length, cipher.Length);
                return Convert.ToBase64String(all);
            }
        }

        public static string DecryptString(string sourceString)
        {
            byte[] all = Convert.FromBase64String(sourceString);
            using (Aes aes = Aes.Create()) {
                aes.Key = Key;
                byte[] iv = new byte[16];
                Buffer.BlockCopy(all, 0, iv, 0, 16);
                byte[] cipher = new byte[all.Length - 16];
                Buffer.BlockCopy(all, 16, cipher, 0, cipher.Length);
                return Encoding.UTF8.GetString(aes.DecryptCbc(cipher, iv));
            }
        }
    }
}
