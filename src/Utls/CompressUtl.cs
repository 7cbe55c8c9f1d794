/*
 * Packs files into a gzip-compressed custom binary stream and unpacks it again. Each pack is built
 * whole in a MemoryStream of length-prefixed records, then gzipped to disk. Unpacking inflates the
 * whole archive back into memory and walks the records in order. CompressMulti and DeCompressMulti
 * use flat name/content records, while CompressDirectory and DeCompressDirectory prefix each
 * record with a flag so folders can be rebuilt. Both readers pass each output path through
 * IsWithinDirectory and throw InvalidDataException when it would land outside the target folder.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace MovieMaker.Common.Utls
{
    /// <summary>
    /// 压缩/解压工具类
    /// </summary>
    public static class CompressUtl
    {
        /// <summary>
        /// 压缩多个文件
        /// </summary>
        /// <param name="sourceFileList">文件路径</param>
        /// <param name="saveFullPath">压缩包保存路径</param>
        public static bool CompressMulti(string[] sourceFileList, string saveFullPath)
        {
            // This is not zip: each record is a 4-byte name length, the UTF-8 name, a 4-byte
            // content length and the bytes, with no flag. It is therefore read by DeCompressMulti,
            // not DeCompressDirectory.
            bool result = false;
            using (MemoryStream mstream = new MemoryStream())
            {
                foreach (var file in sourceFileList)
                {
                    System.Console.WriteLine(file);
                    // Paths that do not exist are skipped without error. Only the file name is
                    // kept, so two inputs with the same name produce two records, and the later
                    // one overwrites the earlier on unpack.
                    if (File.Exists(file))
                    {
                        var fileName = Path.GetFileName(file);
                        var name = Encoding.UTF8.GetBytes(fileName);
                        var nameLength = BitConverter.GetBytes(name.Length);
                        // Worked example: a 3-byte file named a.txt becomes 4 + 5 + 4 + 3 = 16
                        // bytes, with lengths in BitConverter's platform byte order.
                        mstream.Write(nameLength, 0, nameLength.Length);
                        mstream.Write(name, 0, name.Length);
                        var fileByte = File.ReadAllBytes(file);
                        mstream.Write(BitConverter.GetBytes(fileByte.Length), 0, 4);
                        mstream.Write(fileByte, 0, fileByte.Length);
                    }
                }
                mstream.Flush();
                mstream.Position = 0;
                using (FileStream fileStream = File.Create(saveFullPath))
                using (GZipStream gzipStream = new GZipStream(fileStream, CompressionMode.Compress))
                {
                    // The method either returns true or throws; no path returns false.
                    mstream.Position = 0;
                    mstream.CopyTo(gzipStream);
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// 多文件解压
        /// </summary>
        /// <param name="zipPath">压缩包地址</param>
        /// <param name="targetPath">解压目标地址</param>
        public static bool DeCompressMulti(string zipPath, string targetPath)
        {
            bool result = false;
            try
            {
                // The target folder is created even when zipPath is missing, in which case the
                // method returns false.
                if (!Directory.Exists(targetPath))
                {
                    Directory.CreateDirectory(targetPath);
                }

                var lengthBytes = new byte[4];

                if (File.Exists(zipPath))
                {
                    using (FileStream fileStream = File.OpenRead(zipPath))
                    using (MemoryStream mstream = new MemoryStream())
                    {
                        using (GZipStream gzipStream = new GZipStream(fileStream, CompressionMode.Decompress))
                        {
                            gzipStream.CopyTo(mstream);
                        }
                        mstream.Position = 0;
                        // Each pass consumes one record laid out as CompressMulti writes it, until
                        // the cursor reaches the end of the inflated data.
                        while (mstream.Position != mstream.Length)
                        {
                            mstream.Read(lengthBytes, 0, lengthBytes.Length);
                            var nameBytes = new byte[BitConverter.ToInt32(lengthBytes, 0)];
                            mstream.Read(nameBytes, 0, nameBytes.Length);
                            var fileName = Encoding.UTF8.GetString(nameBytes);
                            var targetFile = Path.Combine(targetPath, fileName);
                            if (!IsWithinDirectory(targetPath, targetFile))
                            {
                                throw new InvalidDataException(fileName);
                            }
                            mstream.Read(lengthBytes, 0, 4);
                            var fileBytes = new byte[BitConverter.ToInt32(lengthBytes, 0)];
                            mstream.Read(fileBytes, 0, fileBytes.Length);
                            // File.Create overwrites an existing file of the same name.
                            using (FileStream writeStream = File.Create(targetFile))
                            {
                                writeStream.Write(fileBytes, 0, fileBytes.Length);
                            }
                        }
                    }
                    result = true;
                }
            }
            catch (Exception ex)
            {
                // Errors are rethrown to the caller, so result is false only when the archive file
                // is missing.
                throw ex;
            }
            return result;
        }

        #region old
        /// <summary>
        /// 压缩文件
        /// </summary>
        /// <param name="dirPath">文件夹路径</param>
        /// <param name="targetPath">输出文件路径</param>
        public static void CompressDirectory(string dirPath, string targetPath)
        {
            // A missing source folder makes this a silent no-op; an empty targetPath falls back to
            // the folder path plus ".gz".
            if (!Directory.Exists(dirPath))
            {
                return;
            }
            if (string.IsNullOrEmpty(targetPath))
            {
                targetPath = dirPath + ".gz";
            }

            using (MemoryStream mstream = new MemoryStream())
            {
                WriterDirectory(mstream, dirPath, string.Empty);
                mstream.Flush();
                mstream.Position = 0;
                using (FileStream fileStream = File.Create(targetPath))
                using (GZipStream gzipStream = new GZipStream(fileStream, CompressionMode.Compress))
                {
                    mstream.Position = 0;
                    mstream.CopyTo(gzipStream);
                }
            }
        }

        /// <summary>
        /// Writes this level's files first and then, for each subfolder, a folder record followed
        /// by that subfolder's contents, so every file record directly follows the record of its
        /// folder. For root\a.txt, root\sub\b.txt and root\sub\deep\c.txt the stream holds: file
        /// a.txt, folder sub, file b.txt, folder sub\deep, file c.txt. Empty subfolders still get a
        /// record.
        /// </summary>
        private static void WriterDirectory(MemoryStream mstream, string dirPath, string rootDirName)
        {
            string[] files = Directory.GetFiles(dirPath);
            if (files != null && files.Length > 0)
            {
                foreach (var file in files)
                {
                    if (File.Exists(file))
                    {
                        WriterFile(mstream, file);
                    }
                }
            }
            var directory = Directory.GetDirectories(dirPath);
            if (directory != null && directory.Length > 0)
            {
                foreach (var dir in directory)
                {
                    if (!Directory.Exists(dir))
                    {
                        continue;
                    }
                    var name = new DirectoryInfo(dir).Name;
                    // WriterDirectoryToStream returns the folder's path relative to the root,
                    // which becomes the prefix for deeper folders.
                    WriterDirectory(mstream, dir, WriterDirectoryToStream(mstream, name, rootDirName));
                }
            }

        }

        private static string WriterDirectoryToStream(MemoryStream mstream, string dirName, string rootDirName)
        {
            // Flag 2 marks a folder record; its name is the relative path joined with backslashes,
            // e.g. "sub" under the root and "sub\deep" one level down.
            var flagByte = BitConverter.GetBytes(2);
            mstream.Write(flagByte, 0, flagByte.Length);
            if (!string.IsNullOrEmpty(rootDirName))
            {
                dirName = rootDirName + @"\" + dirName;
            }
            var strBytes = Encoding.UTF8.GetBytes(dirName);
            var strBytesLength = BitConverter.GetBytes(strBytes.Length);
            mstream.Write(strBytesLength, 0, strBytesLength.Length);
            mstream.Write(strBytes, 0, strBytes.Length);
            return dirName;
        }

        private static void WriterFile(MemoryStream mstream, string filePath)
        {
            var fileName = Path.GetFileName(filePath);
            // Files whose names start with "Cef" are left out of the pack.
            if (fileName.StartsWith("Cef"))
            {
                return;
            }
            byte[] fileBytes = null;
            try
            {
                // The file is read before anything is written, so a failed read leaves no
                // half-written record in the stream.
                fileBytes = File.ReadAllBytes(filePath);
            }
            catch (Exception)
            {
                // An unreadable file is left out of the pack, as a Cef file is.
                return;
            }

            // Flag 1 marks a file record: flag, name length, UTF-8 name, content length, content.
            // The name has no folder part because the reader places it in the last folder record
            // seen.
            var flagByte = BitConverter.GetBytes(1);
            mstream.Write(flagByte, 0, flagByte.Length);

            var fileNameByte = Encoding.UTF8.GetBytes(fileName);
            var fileNameBytesLength = BitConverter.GetBytes(fileNameByte.Length);
            mstream.Write(fileNameBytesLength, 0, fileNameBytesLength.Length);
            mstream.Write(fileNameByte, 0, fileNameByte.Length);

            mstream.Write(BitConverter.GetBytes(fileBytes.Length), 0, 4);
            mstream.Write(fileBytes, 0, fileBytes.Length);
        }

        /// <summary>
        /// 解压文件
        /// </summary>
        /// <param name="zipPath">压缩包地址</param>
        /// <param name="dirPath">保存目录</param>
        public static void DeCompressDirectory(string zipPath, string dirPath)
        {
            if (!File.Exists(zipPath))
            {
                return;
            }
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }
            using (var zipFile = File.Open(zipPath, FileMode.Open))
            using (var memoryStream = new MemoryStream())
            {
                using (var gzipStream = new GZipStream(zipFile, CompressionMode.Decompress))
                {
                    gzipStream.CopyTo(memoryStream);
                }
                memoryStream.Position = 0;
                // current starts at the root, so file records before any folder record (the root's
                // own files) land directly in dirPath.
                string current = dirPath;
                while (memoryStream.Position != memoryStream.Length)
                {
                    byte[] bytes = new byte[4];
                    memoryStream.Read(bytes, 0, bytes.Length);
                    var flag = System.BitConverter.ToInt32(bytes, 0);
                    if (flag == 2)
                    {
                        byte[] strLenBytes = new byte[4];
                        memoryStream.Read(strLenBytes, 0, strLenBytes.Length);
                        byte[] readBytes = new byte[BitConverter.ToInt32(strLenBytes, 0)];
                        memoryStream.Read(readBytes, 0, readBytes.Length);
                        var name = Encoding.UTF8.GetString(readBytes);
                        // Folder names are relative to the root, not to current, which is why this
                        // combines with dirPath.
                        current = Path.Combine(dirPath, name);
                        if (!IsWithinDirectory(dirPath, current))
                        {
                            throw new InvalidDataException(name);
                        }
                        if (!Directory.Exists(current))
                        {
                            Directory.CreateDirectory(current);
                        }
                    }
                    else if (flag == 1)
                    {
                        byte[] lengthBytes = new byte[4];
                        memoryStream.Read(lengthBytes, 0, lengthBytes.Length);
                        byte[] fileNameBytes = new byte[BitConverter.ToInt32(lengthBytes, 0)];
                        memoryStream.Read(fileNameBytes, 0, fileNameBytes.Length);
                        var name = Encoding.UTF8.GetString(fileNameBytes);
                        // Files go into the folder from the latest flag-2 record, matching the
                        // order WriterDirectory writes them in.
                        var fileTemp = Path.Combine(current, name);
                        if (!IsWithinDirectory(dirPath, fileTemp))
                        {
                            throw new InvalidDataException(name);
                        }

                        memoryStream.Read(lengthBytes, 0, 4);
                        byte[] fileBytes = new byte[BitConverter.ToInt32(lengthBytes, 0)];
                        memoryStream.Read(fileBytes, 0, fileBytes.Length);
                        using (FileStream fileStream = File.Create(fileTemp))
                        {
                            fileStream.Write(fileBytes, 0, fileBytes.Length);
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Both paths are resolved to full form and given exactly one trailing separator, so the
        /// prefix test matches whole folder names. With base C:\out, C:\out\x.txt passes, but
        /// C:\outer\x.txt fails because "C:\outer\x.txt\" does not start with "C:\out\". A name
        /// such as ..\x resolves outside the base and also fails. The comparison ignores case.
        /// </summary>
        private static bool IsWithinDirectory(string baseDir, string path)
        {
            char[] separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            var root = Path.GetFullPath(baseDir).TrimEnd(separators) + Path.DirectorySeparatorChar;
            var full = Path.GetFullPath(path).TrimEnd(separators) + Path.DirectorySeparatorChar;
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
