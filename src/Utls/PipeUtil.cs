/*
 * Lists and looks up Windows named pipes by enumerating the \\.\pipe\ namespace with the kernel32
 * FindFirstFile, FindNextFile and FindClose calls. GetPipes returns every pipe name found, sorted,
 * and CheckPipeExistByName searches for one name; both close the search handle in a finally block.
 * The WIN32_FIND_DATA struct mirrors the native layout so the marshaller can fill cFileName, the
 * only field read here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace MovieMaker.Common.Utls
{
    public static class PipeUtil
    {
        /// <summary>
        /// Field order, types and the fixed string sizes must match the native structure exactly,
        /// or the marshalled cFileName is read from the wrong offset.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct WIN32_FIND_DATA
        {
            public uint dwFileAttributes;
            public System.Runtime.InteropServices.ComTypes.FILETIME ftCreationTime;
            public System.Runtime.InteropServices.ComTypes.FILETIME ftLastAccessTime;
            public System.Runtime.InteropServices.ComTypes.FILETIME ftLastWriteTime;
            public uint nFileSizeHigh;
            public uint nFileSizeLow;
            public uint dwReserved0;
            public uint dwReserved1;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string cFileName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
            public string cAlternateFileName;
        }
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr FindFirstFile(string lpFileName, out WIN32_FIND_DATA lpFindFileData);
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool FindNextFile(IntPtr hFindFile, out WIN32_FIND_DATA lpFindFileData);
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool FindClose(IntPtr hFindFile);

        /// <summary>
        /// 获取所有pipename
        /// </summary>
        /// <returns></returns>
        static List<string> GetNamedPipe()
        {
            var list = new List<string>();
            try
            {
                var pipes = Directory.GetFiles(@"\\.\pipe\", "*");
                foreach (var pipe in pipes)
                {
                    var name = new FileInfo(pipe).Name;
                    list.Add(name);
                }
            }
            catch (Exception)
            { 
                
            }
            return list;
        }

        public static List<string> GetPipes()
        {
            List<string> pipes = new List<string>();
            WIN32_FIND_DATA FindFileData;
            IntPtr hFind;

            // FindFirstFile itself fills in the first match, so that name is added before the
            // loop; the loop ends when FindNextFile returns false at the end of the list.
            hFind = FindFirstFile(@"\\.\pipe\*", out FindFileData);
            try
            {
                pipes.Add(FindFileData.cFileName);
                while (FindNextFile(hFind, out FindFileData))
                {
                    pipes.Add(FindFileData.cFileName);
                }
            }
            finally
            {
                FindClose(hFind);
            }
            // Sorted with the default string comparer, so the order is culture-sensitive.
            pipes.Sort();
            return pipes;
        }

        public static bool CheckPipeExistByName(string pipeName)
        {
            var isExist = false;
            WIN32_FIND_DATA FindFileData;
            IntPtr hFind;
            hFind = FindFirstFile(@"\\.\pipe\" + pipeName, out FindFileData);
            try
            {
                // FindFirstFile reports failure with INVALID_HANDLE_VALUE (-1). The pipe counts as
                // present only for a valid handle and a non-empty returned name. Wildcards in
                // pipeName are passed through, so any match counts.
                isExist = hFind != System.IntPtr.Zero && hFind != new IntPtr(-1) && !string.IsNullOrEmpty(FindFileData.cFileName);
            }
            catch (Exception)
            {
                isExist = false;
            }
            finally
            {
                // Only a valid handle is passed to FindClose; -1 and zero are never closed.
                if (hFind != IntPtr.Zero && hFind != new IntPtr(-1))
                {
                    FindClose(hFind);
                }
            }
            return isExist;
        }

    }
}
