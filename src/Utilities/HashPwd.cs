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
            byte[] strPwd = encoding.GetBytes(pwd);
            SHA1CryptoServiceProvider SHAsha = new SHA1CryptoServiceProvider();
            arrayPwd = SHAsha.ComputeHash(strPwd);
            String hPwd = Convert.ToBase64String(arrayPwd); // hashed password value
            return hPwd;
        }
    }
}
