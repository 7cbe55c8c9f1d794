/*
 * Produces MD5 digests as 32-character uppercase hex strings from a UTF-8 string, a byte array, a
 * stream or a file path. Each public method creates and disposes its own hash instance, so calls
 * share no state and can run in parallel. ConvertToString joins the BitConverter output and
 * removes the dashes; GetFileMd5 does the same inline. ImageSourceUtil uses GetMD5String to turn a
 * source path into a stable cache file name.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MovieMaker.Common.Utls
{
    public static class MD5Utl
    {
        public static string GetMD5String(string inputStr)
        {
            // Hashes the UTF-8 bytes, so the result is case-sensitive: two paths that differ only
            // in letter case give different digests.
            var buffer = Encoding.UTF8.GetBytes(inputStr);
            byte[] hashCode = null;
            using (HashAlgorithm md5 = CreateAlgorithm())
            {
                hashCode = md5.ComputeHash(buffer);
            }
            return ConvertToString(hashCode);
        }
        /// <summary>
        /// 计算hash值
        /// </summary>
        /// <param name="inputBuffer"></param>
        /// <returns></returns>
        public static string ComputeHash(byte[] inputBuffer)
        {
            byte[] hashCode = null;
            using (HashAlgorithm md5 = CreateAlgorithm())
            {
                hashCode = md5.ComputeHash(inputBuffer);
            }
            return ConvertToString(hashCode);
        }
        /// <summary>
        /// 计算hash值
        /// </summary>
        /// <param name="inputStream"></param>
        /// <returns></returns>
        public static string ComputeHash(Stream inputStream)
        {
            byte[] hashCode = null;
            using (HashAlgorithm md5 = CreateAlgorithm())
            {
                hashCode = ComputeHash(md5, inputStream);
            }
            return ConvertToString(hashCode);
        }
        /// <summary>
        /// 创建md5实例
        /// </summary>
        /// <returns></returns>
        static HashAlgorithm CreateAlgorithm()
        {
            return new MD5CryptoServiceProvider();
        }
        /// <summary>
        /// 计算hashcode
        /// </summary>
        /// <param name="algorithm"></param>
        /// <param name="inputStream"></param>
        /// <returns></returns>
        static byte[] ComputeHash(HashAlgorithm algorithm, Stream inputStream)
        {
            return algorithm.ComputeHash(inputStream);
        }
        /// <summary>
        /// 将hashcode转换为字符串
        /// </summary>
        /// <param name="hashCode"></param>
        /// <returns></returns>
        static string ConvertToString(byte[] hashCode)
        {
            string hash_code = string.Empty;
            // Null or empty input gives an empty string instead of an exception.
            if (hashCode != null && hashCode.Length > 0)
            {
                // The bytes 0x0A and 0xFF become "0A-FF" from BitConverter and then "0AFF" after
                // the dashes are removed.
                hash_code = BitConverter.ToString(hashCode).Replace("-", "");
            }
            return hash_code;
        }

        public static string GetFileMd5(string filePath)
        {

            using (var md5 = MD5.Create())
            {
                using (var stream = File.OpenRead(filePath))
                {
                    return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToUpperInvariant();
                }
            }
        }
    }
}
