/*
 * Hashes a password with SHA-1 over its UTF-16 bytes and returns the 20-byte digest as a
 * 28-character Base64 string.
 */
using System;
using System.Web;
using System.Security.Cryptography;
using System.Text;
using System.Web.Mvc;

namespace SelviLix.Utilities
{
    public static class HashPwd
    {
        public static string GetHashedPwd(string pwd)
        {
            byte[] arrayPwd;
            UnicodeEncoding encoding = new UnicodeEncoding();
            // UnicodeEncoding is little-endian UTF-16, so a two-letter password such as "ab"
            // becomes four bytes.
            byte[] bytePwd = encoding.GetBytes(pwd);
            SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
            arrayPwd = sha1.ComputeHash(bytePwd);
            String hPwd = Convert.ToBase64String(arrayPwd); // hashed password value
            return hPwd;
        }
    }
}
