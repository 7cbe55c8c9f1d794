/*
 * Checks PathUtils' folders and clean-up methods and ImageSourceUtil's thumbnails, all inside the
 * library's real cache and application folders, so each test deletes the files it adds. A fresh
 * AppDomain lets the test see the cache folder being created on first use, and SizeOf reads image
 * sizes without holding the file.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using MovieMaker.Common.Utls;
using Xunit;

namespace MovieMaker.Common.Tests
{
    /// <summary>
    /// PathUtils works in the library's own cache folder; thumbnails write there too, so both share this class.
    /// </summary>
    public class PathUtilsTests
    {
        /// <summary>
        /// Creates the folder if needed and a randomly named file in it; a given UTC time
        /// back-dates its last write, so age-based clean-up sees it as old.
        /// </summary>
        static string NewFile(string folder, string extension, DateTime? writtenUtc = null)
        {
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, Guid.NewGuid().ToString("n") + extension);
            File.WriteAllText(file, "x");
            if (writtenUtc != null)
                File.SetLastWriteTimeUtc(file, writtenUtc.Value);
            return file;
        }

        /// <summary>
        /// Static so it can be handed to DoCallBack; reading CachePath makes PathUtils initialise
        /// inside the new domain.
        /// </summary>
        static void TouchPathUtils()
        {
            Assert.NotNull(PathUtils.CachePath);
        }

        [Fact]
        public void FirstUseCreatesMissingCacheFolder()
        {
            using (var dir = new TempDir())
            {
                // Mono finds LocalApplicationData through XDG_DATA_HOME; a fresh domain runs PathUtils' constructor again.
                string old = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
                // Set before the domain starts, so its PathUtils resolves the data folder under
                // the temp folder; the old value is restored in finally.
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", dir.Path);
                AppDomain domain = AppDomain.CreateDomain("fresh", null, AppDomain.CurrentDomain.SetupInformation);
                try
                {
                    domain.DoCallBack(TouchPathUtils);
                }
                finally
                {
                    AppDomain.Unload(domain);
                    Environment.SetEnvironmentVariable("XDG_DATA_HOME", old);
                }
                // Initialising PathUtils is expected to have made the cache folder under the
                // redirected data folder.
                Assert.True(Directory.Exists(Path.Combine(dir.Path, "SolreVio MovieMaker")));
            }
        }

        [Fact]
        public void FoldersDeriveFromCacheAndAppPath()
        {
            Assert.True(Directory.Exists(PathUtils.CachePath));
            Assert.Equal(AppDomain.CurrentDomain.BaseDirectory, PathUtils.AppPath);
            Assert.Equal(Path.Combine(PathUtils.CachePath, "TempFiles"), PathUtils.TempFilesCachPath);
            Assert.Equal(Path.Combine(PathUtils.CachePath, "ThumbCache", "TimeLineCache", "Media"), PathUtils.MediaCachePath);
            Assert.Equal(Path.Combine(PathUtils.AppPath, "Configs", "TplMaterial"), PathUtils.TplMaterialAppPath);
        }

        [Fact]
        public void CleanUpsDeleteOnlyWhatTheyTarget()
        {
            // DeleteTempFilesHtml must remove .html files and leave others such as .mmp.
            string mmp = NewFile(PathUtils.TempFilesCachPath, ".mmp");
            string html = NewFile(PathUtils.TempFilesCachPath, ".html");
            PathUtils.DeleteTempFilesHtml();
            Assert.True(File.Exists(mmp));
            Assert.False(File.Exists(html));
            File.Delete(mmp);

            // Only an .xml file two days old is expected to go; a fresh .xml and an old .txt stay.
            string oldXml = NewFile(PathUtils.CachePath, ".xml", DateTime.UtcNow.AddDays(-2));
            string newXml = NewFile(PathUtils.CachePath, ".xml");
            string oldText = NewFile(PathUtils.CachePath, ".txt", DateTime.UtcNow.AddDays(-2));
            PathUtils.DeleteTempXmlFile();
            Assert.False(File.Exists(oldXml));
            Assert.True(File.Exists(newXml) && File.Exists(oldText));
            File.Delete(newXml);
            File.Delete(oldText);

            string target = NewFile(PathUtils.AppPath, ".tmp");
            string other = NewFile(PathUtils.AppPath, ".tmp");
            // The predicate picks the files to delete; the other file with the same extension
            // stays.
            PathUtils.DeleteAppPathFiles(f => f == target);
            Assert.False(File.Exists(target));
            Assert.True(File.Exists(other));
            File.Delete(other);

            // NewFile creates ThumbCachePath if needed, so the folder exists before
            // DeleteThumbCache is expected to remove it whole.
            NewFile(PathUtils.ThumbCachePath, ".png");
            PathUtils.DeleteThumbCache();
            Assert.False(Directory.Exists(PathUtils.ThumbCachePath));
        }

        [Fact]
        public void FileCompareIsNameAndLength()
        {
            using (var dir = new TempDir())
            {
                // Files count as equal by name and length only: a.txt with "abc" matches a.txt
                // with "xyz", but not b.txt or a four-byte a.txt.
                var compare = new FileCompare();
                var a = new FileInfo(dir.File("one/a.txt", "abc"));
                Assert.True(compare.Equals(a, new FileInfo(dir.File("two/a.txt", "xyz"))));
                Assert.False(compare.Equals(a, new FileInfo(dir.File("two/b.txt", "abc"))));
                Assert.False(compare.Equals(a, new FileInfo(dir.File("three/a.txt", "abcd"))));
            }
        }

        static Size SizeOf(string file)
        {
            // Disposing the image releases the file, so the tests can delete it afterwards.
            using (var image = Image.FromFile(file))
                return image.Size;
        }

        [Fact]
        public void ThumbnailsAreScaledAndNamed()
        {
            using (var dir = new TempDir())
            {
                string source = dir.File(Guid.NewGuid().ToString("n") + ".png");
                using (var bitmap = new Bitmap(300, 200))
                    bitmap.Save(source, ImageFormat.Png);

                string thumb = ImageSourceUtil.GetThumbImage(source);
                // The 300 by 200 source scales to a height of 150 at its 3:2 ratio, giving 225 by
                // 150.
                Assert.Equal(new Size(225, 150), SizeOf(thumb));
                File.Delete(thumb);

                string material = ImageSourceUtil.GetThumbImageOfMaterialView(source, "id");
                // The material thumbnail is named by the MD5 of the source path plus "_150.png"
                // under MaterialThumb.
                Assert.Equal(Path.Combine(PathUtils.ThumbCachePath, "MaterialThumb", MD5Utl.GetMD5String(source) + "_150.png"), material);
                Assert.Equal(150, SizeOf(material).Height);
                ImageSourceUtil.DeleteThumImagePathFile(source);
                Assert.False(File.Exists(material));

                string timeLine = ImageSourceUtil.GetTimeLineThumbImage(source);
                Assert.Equal(new Size(90, 90), SizeOf(timeLine));
                // An image of the same name in another folder gets a thumbnail of its own.
                string twin = dir.File(Path.Combine("twin", Path.GetFileName(source)), "");
                File.Copy(source, twin, true);
                string twinLine = ImageSourceUtil.GetTimeLineThumbImage(twin);
                File.Delete(twinLine);
                File.Delete(timeLine);
                Assert.NotEqual(timeLine, twinLine);

                string missing = dir.File("missing.png");
                // A missing source is expected to give an empty string from each method.
                Assert.Equal("", ImageSourceUtil.GetThumbImage(missing));
                Assert.Equal("", ImageSourceUtil.GetThumbImageOfMaterialView(missing, "id"));
                Assert.Equal("", ImageSourceUtil.GetTimeLineThumbImage(missing));
            }
        }
    }
}
