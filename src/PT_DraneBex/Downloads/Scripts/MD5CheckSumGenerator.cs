using System;
using System.IO;
using System.Security.Cryptography;

namespace QuameVio.ServerService
{
    /// <summary>
    /// Checksums of downloaded files, to compare with the checksums the content server gives.
    /// </summary>
    public static class MD5CheckSumGenerator
    {
        /// <summary>
        /// The MD5 of the file's bytes as lower-case hex, or an empty string when the file cannot be read.
        /// </summary>
        public static string CreateFromFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return string.Empty;
            }

            using (FileStream stream = File.OpenRead(path))
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(stream);
                return BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();
            }
        }
    }
}
