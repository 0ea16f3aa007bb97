// Stand-in for the maker's GarveVik.Base.Security.En_Decrypt: real DES (CBC, PKCS7) with this stub's own
// key, the cipher text as Base64.
using System;
using System.Security.Cryptography;
using System.Text;

namespace GarveVik.Base.Security
{
    public static class En_Decrypt
    {
        private static readonly byte[] Key = Encoding.ASCII.GetBytes("GvStubK8");
        private static readonly byte[] IV = Encoding.ASCII.GetBytes("GvStubI8");

        public static string EncryptByDES(string text)
        {
            using (DES des = DES.Create())
            {
                byte[] plain = Encoding.UTF8.GetBytes(text ?? string.Empty);
                return Convert.ToBase64String(des.CreateEncryptor(Key, IV).TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        public static string DecryptByDES(string text)
        {
            using (DES des = DES.Create())
            {
                byte[] cipher = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(des.CreateDecryptor(Key, IV).TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }
    }
}
