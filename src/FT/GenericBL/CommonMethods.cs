using System;
using System.Security.Cryptography;
using System.Text;

namespace FT.GenericBL
{
    public static class CommonMethods
    {
        // Base64 text decrypted with TripleDES: key bytes = MD5 of the UTF-8 key, ECB, PKCS7; returned as UTF-8 text.
        public static string DecryptTDES(string cipherText, string key)
        {
            using (MD5 md5 = MD5.Create())
            using (TripleDES tripleDes = TripleDES.Create())
            {
                // MD5 gives 16 bytes, which TripleDES takes as a two-key key. Encrypting callers
                // must derive the key the same way.
                tripleDes.Key = md5.ComputeHash(Encoding.UTF8.GetBytes(key));
                tripleDes.Mode = CipherMode.ECB;
                tripleDes.Padding = PaddingMode.PKCS7;
                // Input that is not Base64 throws FormatException. A wrong key mostly fails the
                // PKCS7 check and throws CryptographicException.
                byte[] cipherBytes = Convert.FromBase64String(cipherText);
                return Encoding.UTF8.GetString(tripleDes.CreateDecryptor().TransformFinalBlock(cipherBytes, 0, cipherBytes.Length));
            }
        }
    }
}
