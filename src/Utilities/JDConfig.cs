/*
 * Reads the connection string from an XML config file, decrypts it and stores it in the session
 * under the key the controller reads. GetConnectionString must therefore run in a session before
 * any database call there. Transform pushes a whole byte array through a crypto transform in
 * memory.
 */
using System;
using System.IO;
using System.Web;
using System.Xml;
using System.Text;
using System.Web.Mvc;
using System.Security.Cryptography;

namespace SelviLix.Utilities
{
    public static class JDConfig
    {
        /// <summary>
        /// Only an add element with key ConnectionString counts, and only under an appSettings
        /// element that is a direct child of the document, so appSettings must be the root element.
        /// A value starting with "z" has that marker removed, is Base64-decoded, is 3DES-decrypted
        /// with the JDConfigKey app setting as the key and a fixed IV, and is read as UTF-8.
        /// </summary>
        [HandleError()]
        public static String GetConnectionString(string config)
        {
            String connectionString;
            XmlTextReader reader = new XmlTextReader(config);
            // A null XmlResolver stops the reader from resolving external resources such as DTDs.
            reader.XmlResolver = null;
            XmlDocument doc = new XmlDocument();
            reader.Read();
            doc.Load(reader);
            // get encrypted connection string
            foreach (XmlNode n in doc.ChildNodes)
            {
                if (n.Name == "appSettings")
                {
                    foreach (XmlNode node in n.ChildNodes)
                    {
                        if (node.Name == "add")
                        {
                            // An add element without a key attribute makes this lookup null, and
                            // reading Value then throws NullReferenceException.
                            if (node.Attributes["key"].Value == "ConnectionString")
                            {
                                connectionString = node.Attributes["value"].Value;
                                reader.Close();   // close it before leaving
                                // A value without the leading "z" is not returned; the search goes
                                // on and, if nothing else matches, ends in the exception below.
                                if (connectionString.StartsWith("z"))
                                {
                                    connectionString = connectionString.Substring(1);
                                    // convert string to byte[]
                                    byte[] encryptedConnection = Convert.FromBase64CharArray(connectionString.ToCharArray(), 0, connectionString.Length);
                                    TripleDESCryptoServiceProvider tripleDES = new TripleDESCryptoServiceProvider();
                                    byte[] key = Convert.FromBase64String(System.Web.Configuration.WebConfigurationManager.AppSettings["JDConfigKey"]);
                                    byte[] iv = { 65, 110, 68, 26, 69, 178, 200, 219 };

                                    byte[] decryptedConnection = Transform(encryptedConnection, tripleDES.CreateDecryptor(key, iv)); // byte
                                    UTF8Encoding ut = new UTF8Encoding();
                                    connectionString = ut.GetString(decryptedConnection);
                                    // write connectionString to Session
                                    HttpContext.Current.Session["ConnectionString"] = connectionString;
                                    return connectionString;
                                }
                            }
                        }
                    }
                 }
            }
            throw new System.InvalidOperationException("config file does not contain connection string");
        }
        /// <summary>
        /// Writes the input through the transform into a memory stream, then copies the stream out.
        /// FlushFinalBlock is needed so the last block is processed and its padding removed before
        /// the stream is read.
        /// </summary>
        private static byte[] Transform(byte[] input, ICryptoTransform CryptoTransform)
        {
            MemoryStream memStream = new MemoryStream();
            CryptoStream cryptStream = new CryptoStream(memStream, CryptoTransform, CryptoStreamMode.Write);
            cryptStream.Write(input, 0, input.Length);
            cryptStream.FlushFinalBlock();

            // Read the memory stream and convert to Decrypt byte[] array
            memStream.Position = 0;
            int length = (int)memStream.Length;
            byte[] decryptStrArray = new byte[length];

            memStream.Read(decryptStrArray, 0, length);
            memStream.Close();
            cryptStream.Close();       // close the stream

            return decryptStrArray;
        }
    }
}
