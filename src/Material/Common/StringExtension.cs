/*
 * Small string and dictionary helpers: chained dictionary adds, a lowercase hex MD5 digest, a new
 * GUID string, JSON deserialization through Json.NET, and a recursive folder copy that overwrites
 * files already in the target.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Material.Common
{
    public static class StringExtension
    {
        /// <summary>
        /// Dictionary.Add throws on a duplicate key; returning the same dictionary lets calls
        /// chain, e.g. dict.AddValue("a", "1").AddValue("b", "2").
        /// </summary>
        public static Dictionary<string, string> AddValue(this Dictionary<string, string> dict, string key, string value)
        {
            dict.Add(key, value);
            return dict;
        }

        public static string ToMd5(this string str)
        {
            // The text is trimmed first, so " abc " and "abc" hash alike; the 16 hash bytes become
            // 32 lowercase hex characters once BitConverter's dashes are removed.
            byte[] b = Encoding.Default.GetBytes(str.Trim());
            MD5 md5 = new MD5CryptoServiceProvider();
            return BitConverter.ToString(md5.ComputeHash(b)).Replace("-", "").ToLower();
        }
        /// <summary>
        /// 获取GUID
        /// </summary>
        public static string GetGUID(this string str)
        {
            // The receiver string is not read; the "n" format gives 32 hex digits with no hyphens.
            return Guid.NewGuid().ToString("n");
        }

        /// <summary>
        /// 将Json格式的字符串转换为指定的对象
        /// </summary>
        public static T ToObject<T>(this string objStr)
        {
            return JsonConvert.DeserializeObject<T>(objStr);
        }

        /// <summary>
        /// 复制文件夹
        /// </summary>
        public static bool CopyFiles(this string srcDir, string toDir)
        {
            // 创建目标文件夹
            if (!Directory.Exists(toDir))
            {
                Directory.CreateDirectory(toDir);
            }

            // 复制文件
            var files = Directory.GetFiles(srcDir);
            // Existing target files are deleted first because File.Copy without the overwrite flag
            // throws when the destination exists.
            foreach (var file in files)
            {
                string name = Path.GetFileName(file);
                string dest = Path.Combine(toDir, name);
                if (File.Exists(dest))
                {
                    File.Delete(dest);
                }

                File.Copy(file, dest);
            }

            // 递归
            var folders = Directory.GetDirectories(srcDir);
            foreach (var folder in folders)
            {
                string name = Path.GetFileName(folder);
                string dest = Path.Combine(toDir, name);
                CopyFiles(folder, dest);
            }

            // Returns true whenever the copy completes; any IO failure surfaces as an exception
            // rather than false.
            return true;
        }
    }
}
