/*
 * Checks the compression helpers: a multi-file pack round trip that skips a missing source, a pack
 * whose entry name points outside the target folder, and a directory archive that leaves out Cef
 * files and keeps nested folders.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using MovieMaker.Common.Utls;
using Xunit;

namespace MovieMaker.Common.Tests
{
    public class CompressTests
    {
        [Fact]
        public void MultiFilesRoundTripAndMissingSourceIsSkipped()
        {
            using (var dir = new TempDir())
            {
                // gone.txt is given no content, so TempDir never creates it; packing still
                // succeeds, and the count below expects only the two real files.
                string[] sources = { dir.File("a.txt", "first"), dir.File("gone.txt"), dir.File("b.bin", "second") };
                Assert.True(CompressUtl.CompressMulti(sources, dir.File("all.pack")));
                Assert.True(CompressUtl.DeCompressMulti(dir.File("all.pack"), dir.File("out")));
                Assert.Equal("first", File.ReadAllText(dir.File("out/a.txt")));
                Assert.Equal("second", File.ReadAllText(dir.File("out/b.bin")));
                Assert.Equal(2, Directory.GetFiles(dir.File("out")).Length);
            }
        }

        [Fact]
        public void MultiEntryNamedOutsideTargetThrows()
        {
            using (var dir = new TempDir())
            {
                // Builds a pack by hand in the layout the test expects DeCompressMulti to read: a
                // 4-byte name length, the UTF-8 name, a 4-byte data length and the data, here one
                // byte.
                using (var gzip = new GZipStream(File.Create(dir.File("evil.pack")), CompressionMode.Compress))
                {
                    byte[] name = Encoding.UTF8.GetBytes("../evil.txt");
                    gzip.Write(BitConverter.GetBytes(name.Length), 0, 4);
                    gzip.Write(name, 0, name.Length);
                    gzip.Write(BitConverter.GetBytes(1), 0, 4);
                    gzip.WriteByte(65);
                }
                Assert.Throws<InvalidDataException>(() => CompressUtl.DeCompressMulti(dir.File("evil.pack"), dir.File("out")));
                // The entry must be refused before anything is written one level above out.
                Assert.False(File.Exists(dir.File("evil.txt")));
            }
        }

        [Fact]
        public void DirectoryRoundTripsWithoutCefFiles()
        {
            using (var dir = new TempDir())
            {
                string source = dir.File("project");
                dir.File("project/a.txt", "top");
                dir.File("project/CefLog.txt", "skip");
                dir.File("project/sub/b.txt", "inner");
                dir.File("project/a/b/c/deep.txt", "deep");
                // With an empty second argument, the archive is expected at the source path plus
                // ".gz".
                CompressUtl.CompressDirectory(source, "");
                Assert.True(File.Exists(source + ".gz"));

                CompressUtl.DeCompressDirectory(source + ".gz", dir.File("out"));
                Assert.Equal("top", File.ReadAllText(dir.File("out/a.txt")));
                Assert.Equal("inner", File.ReadAllText(dir.File("out/sub/b.txt")));
                Assert.False(File.Exists(dir.File("out/CefLog.txt")));
                Assert.Equal("deep", File.ReadAllText(Path.Combine(dir.File("out"), @"a\b\c", "deep.txt")));

                // A relative target resolves against the current directory, so the folder gets a
                // unique name and is removed in finally.
                string relative = "restored-" + Guid.NewGuid().ToString("N");
                try
                {
                    CompressUtl.DeCompressDirectory(source + ".gz", relative);
                    Assert.Equal("inner", File.ReadAllText(Path.Combine(relative, "sub", "b.txt")));
                }
                finally
                {
                    Directory.Delete(relative, true);
                }
            }
        }
    }
}
