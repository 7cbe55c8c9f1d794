/*
 * Computes once, at type load, the fixed folder and file paths the application uses, and offers
 * cleanup helpers over them. The static constructor takes the install folder and a per-user folder
 * under LocalApplicationData and builds the cache paths from it; of these folders, only the cache
 * root is created there. PasCheckCachePath and UseExportNumFilePath are computed on each read
 * under a machine-wide CommonApplicationData folder, which the first read creates, opens to
 * everyone and marks hidden. The Delete methods remove cached or temporary files and ignore
 * failures on single files.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Security.AccessControl;

namespace MovieMaker.Common.Utls
{
    public static class PathUtils
    {
        public static bool IsCollectCmds = false;

        /// <summary>
        /// 应用程序路径
        /// </summary>
        public static string AppPath { get; private set; }
        /// <summary>
        /// 缓存路径
        /// </summary>
        public static string CachePath { get; set; }
        /// <summary>
        /// 应用临时素材文件夹
        /// </summary>
        public static string TplMaterialCachPath { get; private set; }
        public static string TempFilesCachPath { get; private set; }
        public static string ProjectTempCachPath { get; private set; }
        public static string SkinCachPath { get; private set; }

        /// <summary>
        /// Root of the thumbnail tree; DeleteThumbCache removes it recursively, and that also
        /// removes TimeLineCachePath, AudioCachePath, AudioImageCachePath, MediaCachePath,
        /// VideoConvertCachePath and MusicConvertCachePath nested under it.
        /// </summary>
        public static string ThumbCachePath { get; private set; }
        public static string TimeLineCachePath { get; private set; }
        public static string AudioCachePath { get; private set; }
        public static string AudioImageCachePath { get; private set; }
        /// <summary>
        /// Target of the timeline thumbnails written by ImageSourceUtil, which creates the folder
        /// when needed.
        /// </summary>
        public static string MediaCachePath { get; private set; }
        //photoalbum临时文件
        public static string PhotoalbumCachePath { get; private set; }
        /// <summary>
        /// 最近工程缓存路径
        /// </summary>
        public static string RecentProjectsCachePath { get; private set; }
        public static string ResCachePath { get; private set; }
        public static string MaterialCachePath { get; private set; }
        public static string VideoConvertCachePath { get; private set; }
        public static string MusicConvertCachePath { get; private set; }
        public static string IsFirstRunCachePath { get; private set; }
        public static string UserPreferencesCachePath { get; private set; }
        public static string WebBrowserExePath { get; private set; }
        //注册信息
        public static string PasCheckCachePath { get { return GetRegisterCommonDataPath(); } }



        public static string TplMaterialAppPath { get; private set; }
        public static string TempFilesAppPath { get; private set; }
        public static string PhotoalbumAppPath { get; private set; }
        public static string ResCacheAppPath { get; private set; }
        public static string ConfigAppPath { get; private set; }
        public static string MusicAppPath { get; private set; }
        public static string HelpVideoAppPath { get; private set; }
        public static string ImagesAppPath { get; private set; }
        public static string PasCheckAppPath { get; private set; }

        //cache.mm.use.lmt 导出数量记录
        public static string UseExportNumFilePath {
            // Recomputed on each read; every read goes through GetSoftwareCommonDataPath, which
            // creates the shared folder if it is missing.
            get { return Path.Combine(GetSoftwareCommonDataPath(), "cache.mm.use.lmt"); }
        }

        //日志
        public static string LogPath { get; private set; }
        //备份
        public static string BackupPath { get; private set; }
        public static string BackupProjPath { get; private set; }
        public static string BackupTemplatePath { get; private set; }
        public static string TextResourcePath { get; private set; }

        public static string LocalConfigsPath { get; private set; }

        //download path
        public static string DownLoadPath { get; private set; }

        //crash
        public static string RptFullPath { get; private set; }
        public static string DmpFullPath { get; private set; }

        /// <summary>
        /// Runs once before the first use of PathUtils. Order matters: each path is built from ones
        /// set above it, so TimeLineCachePath needs ThumbCachePath and MediaCachePath needs
        /// TimeLineCachePath. An exception here, such as failing to create CachePath, makes every
        /// later access to PathUtils throw TypeInitializationException.
        /// </summary>
        static PathUtils()
        {
            AppPath = AppDomain.CurrentDomain.BaseDirectory;
            CachePath = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SolreVio MovieMaker");
            Configuration cfg = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            if (IsCollectCmds)
            {
                CachePath = Path.Combine(AppPath, "CacheFiles");
            }
            // Permissions are set only when the folder is first created; a folder that already
            // exists keeps its current ACL.
            if (!Directory.Exists(CachePath))
            {
                Directory.CreateDirectory(CachePath);
                SetDirectorySecurity(CachePath);
            }
            TempFilesAppPath = Path.Combine(AppPath, "TempFiles");
            ConfigAppPath = Path.Combine(AppPath, "Configs");
            TplMaterialAppPath = Path.Combine(ConfigAppPath, "TplMaterial");
            PhotoalbumAppPath = Path.Combine(AppPath, "webvfx");
            ResCacheAppPath = Path.Combine(AppPath, "ResCache");
            MusicAppPath = Path.Combine(ConfigAppPath, "Templates", "Music");
            HelpVideoAppPath = Path.Combine(ConfigAppPath, "HelpVideo");
            TextResourcePath = Path.Combine(ConfigAppPath, "Templates", "Text", "Resource");
            ImagesAppPath = Path.Combine(AppPath, "Images");

            TempFilesCachPath = Path.Combine(CachePath, "TempFiles");
            TplMaterialCachPath = Path.Combine(CachePath, "TplMaterial");
            ProjectTempCachPath = Path.Combine(CachePath, "ProjectTemp");
            SkinCachPath = Path.Combine(CachePath, "Skin");

            ThumbCachePath = Path.Combine(CachePath, "ThumbCache");

            PhotoalbumCachePath = Path.Combine(CachePath, "webvfx");

            RecentProjectsCachePath = Path.Combine(CachePath, "RecentProjects");

            TimeLineCachePath = Path.Combine(ThumbCachePath, "TimeLineCache");
            AudioCachePath = Path.Combine(TimeLineCachePath, "AudioCache");
            AudioImageCachePath = Path.Combine(TimeLineCachePath, "AudioImageCache");
            MediaCachePath = Path.Combine(TimeLineCachePath, "Media");
            ResCachePath = Path.Combine(CachePath, "ResCache");
            MaterialCachePath = Path.Combine(CachePath, "Material");
            VideoConvertCachePath = Path.Combine(ThumbCachePath, "VideoCache");
            MusicConvertCachePath = Path.Combine(ThumbCachePath, "MusicCache");
            LogPath = Path.Combine(CachePath, "Logs");
            BackupPath = Path.Combine(CachePath, "Backup");
            BackupProjPath = Path.Combine(BackupPath, "Project");
            BackupTemplatePath = Path.Combine(BackupPath, "Template");

            // Built from the user profile folder plus a Downloads subfolder name.
            DownLoadPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
            RptFullPath = Path.Combine(LogPath, "solreviomoviemaker.rpt");
            DmpFullPath = Path.Combine(LogPath, "SolreVioMovieMaker.DMP");

            IsFirstRunCachePath = Path.Combine(CachePath, "IsRunning.tpl");
            UserPreferencesCachePath = Path.Combine(CachePath, "UserPreferences.xml");
            WebBrowserExePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MovieMaker.WebBrowser.exe");
            LocalConfigsPath = Path.Combine(CachePath, "ElementsDirectory");
            PasCheckAppPath = Path.Combine(AppPath, "PasCheck");
        }

        private const string registerCommonDataPath = "PasCheck";

        /// <summary>
        /// Reading PasCheckCachePath calls this every time, so each read also checks or creates the
        /// shared folder.
        /// </summary>
        static string GetRegisterCommonDataPath()
        {
            return Path.Combine(GetSoftwareCommonDataPath(), registerCommonDataPath);
        }

        private static bool CheckRegisterReleationFiles(string srcDirPath, string desDirPath)
        {
            var isError = true;
            try
            {
                DirectoryInfo srcDir = new DirectoryInfo(srcDirPath);
                FileInfo[] srcFiles = srcDir.GetFiles("*", SearchOption.AllDirectories);
                DirectoryInfo desDir = new DirectoryInfo(desDirPath);
                List<FileInfo> desFiles = desDir.GetFiles("*", SearchOption.AllDirectories).ToList();
                desFiles.RemoveAll(t => t.Extension.Equals(".ini") || t.Extension.Equals(".key"));
                var compare = new FileCompare();
                isError = !srcFiles.SequenceEqual(desFiles, compare);
            }
            catch (Exception)
            {
            }
            return isError;
        }

        /// <summary>
        /// The folder is created, given access rights and marked with the Hidden attribute only on
        /// first creation; attribute failures are ignored. Assigning Attributes replaces all other
        /// flags with Hidden alone.
        /// </summary>
        private static string GetSoftwareCommonDataPath()
        {
            var obscePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "tool.agent.re.ch.ck.bin");
            if (!Directory.Exists(obscePath))
            {
                Directory.CreateDirectory(obscePath);
                SetDirectorySecurity(obscePath);
                try
                {
                    DirectoryInfo dirInfo = new DirectoryInfo(obscePath);
                    dirInfo.Attributes = FileAttributes.Hidden;
                }
                catch (Exception)
                {
                }
            }
            return obscePath;
        }

        /// <summary>
        /// Adds an allow rule that gives the Everyone group full control, inherited by subfolders
        /// and files through ContainerInherit and ObjectInherit. Does nothing if the folder does
        /// not exist, and ACL errors are only written to the console.
        /// </summary>
        static void SetDirectorySecurity(string dirPath)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(dirPath);
            if (dirInfo.Exists)
            {
                try
                {
                    var dirSecurity = dirInfo.GetAccessControl(AccessControlSections.All);
                    var inheritanceFlags = InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit;
                    var accessRule = new FileSystemAccessRule("Everyone", FileSystemRights.FullControl, inheritanceFlags, PropagationFlags.None, AccessControlType.Allow);
                    // ModifyAccessRule merges the rule into the in-memory descriptor; nothing
                    // changes on disk until SetAccessControl.
                    bool modified; dirSecurity.ModifyAccessRule(AccessControlModification.Add, accessRule, out modified);
                    dirInfo.SetAccessControl(dirSecurity);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("set " + dirPath + " security fail." + ex.Message);
                }
            }
        }

        //程序路径删除一级文件
        public static void DeleteAppPathFiles(Func<string, bool> filter)
        {
            // A null filter deletes nothing. A file that fails to delete, or a filter that throws
            // for it, is skipped so the loop continues with the next file.
            if (filter == null)
            {
                return;
            }

            var files = Directory.GetFiles(AppPath);
            foreach (var file in files)
            {
                try
                {
                    if (filter(file))
                    {
                        File.Delete(file);
                    }
                }
                catch (Exception)
                { 
                    
                }
            }
        }

        /// <summary>
        /// Any failure, including a missing folder or a file locked partway through, is swallowed
        /// and can leave part of the tree in place.
        /// </summary>
        public static void DeleteThumbCache()
        {
            try
            {
                Directory.Delete(ThumbCachePath, true);
                Console.WriteLine(">> Delete ThumbCache Success");
            }
            catch (Exception)
            { 
            }
        }

        /// <summary>
        /// Deletes every file in TempFilesCachPath that has an extension, except .mmp files in any
        /// letter case (compared through ToUpper); files without an extension are kept. If the
        /// folder is missing, Directory.GetFiles throws to the caller.
        /// </summary>
        public static void DeleteTempFilesHtml()
        {
            var tempFiles = Directory.GetFiles(TempFilesCachPath);
            if (tempFiles == null || tempFiles.Length <= 0)
            {
                return;
            }

            foreach (var tempFile in tempFiles)
            {
                try
                {
                    var extension = Path.GetExtension(tempFile);
                    if (!string.IsNullOrEmpty(extension) && extension.ToUpper() != ".MMP")
                    {
                        File.Delete(tempFile);
                    }
                }
                catch (Exception)
                { 
                }
            }
            Console.WriteLine(">> Delete TempFiles Success");
        }

        /// <summary>
        /// Deletes top-level .xml files in CachePath last written more than a day ago, in UTC: a
        /// file written 25 hours ago is removed and one written 23 hours ago stays. The pattern
        /// also matches UserPreferences.xml, which lives in the same folder.
        /// </summary>
        public static void DeleteTempXmlFile()
        {
            var xmlFiles = Directory.GetFiles(CachePath, "*.xml", SearchOption.TopDirectoryOnly);
            if (xmlFiles == null)
            {
                return;
            }

            var now = DateTime.UtcNow;
            var overdueSpan = TimeSpan.FromDays(1);
            try
            {
                foreach (var xmlFile in xmlFiles)
                {
                    var fileInfo = new FileInfo(xmlFile);
                    var lastWriteTime = fileInfo.LastWriteTimeUtc;
                    if (now - lastWriteTime > overdueSpan)
                    {
                        try
                        {
                            fileInfo.Delete();
                        }
                        catch (Exception)
                        {
 
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Treats two files as equal when their names and byte lengths match, ignoring folder,
    /// timestamps and content, so two files of the same size with different bytes compare equal.
    /// </summary>
    public class FileCompare : System.Collections.Generic.IEqualityComparer<FileInfo>
    {
        public FileCompare() { }

        public bool Equals(FileInfo f1, FileInfo f2)
        {
            return (f1.Name == f2.Name &&
                    f1.Length == f2.Length);
        }

        // Return a hash that reflects the comparison criteria. According to the 
        // rules for IEqualityComparer<T>, if Equals is true, then the hash codes must
        // also be equal. Because equality as defined here is a simple value equality, not
        // reference identity, it is possible that two or more objects will produce the same
        // hash code.
        public int GetHashCode(FileInfo fi)
        {
            // Name and length are joined without a separator, so "a1" with length 23 and "a12"
            // with length 3 share a hash; this only causes a collision, because Equals still tells
            // them apart.
            string s = string.Format("{0}{1}", fi.Name, fi.Length);
            return s.GetHashCode();
        }
    }
}
