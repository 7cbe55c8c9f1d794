/*
 * Checks that the MD5 helpers agree on string, bytes, stream and file input, and that the JSON
 * round trip and the deep-copy helpers produce new objects with equal data; also checks the
 * recursive folder copy.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Material.Common;
using MovieMaker.Common.Extensions;
using MovieMaker.Common.Utls;
using Xunit;

namespace MovieMaker.Common.Tests
{
    public class HashAndCopyTests
    {
        /// <summary>
        /// Upper-case hex MD5 of the UTF-8 bytes of "abc".
        /// </summary>
        const string AbcMd5 = "900150983CD24FB0D6963F7D28E17F72";

        [Fact]
        public void Md5OfStringBytesStreamAndFileAgree()
        {
            byte[] abc = Encoding.UTF8.GetBytes("abc");
            Assert.Equal(AbcMd5, MD5Utl.GetMD5String("abc"));
            Assert.Equal(AbcMd5, MD5Utl.ComputeHash(abc));
            Assert.Equal(AbcMd5, MD5Utl.ComputeHash(new MemoryStream(abc)));
            using (var dir = new TempDir())
            {
                Assert.Equal(AbcMd5, MD5Utl.GetFileMd5(dir.File("abc.txt", "abc")));
            }
            // ToMd5 is expected to trim whitespace and give lower-case hex, so " abc " with a
            // trailing newline hashes like "abc".
            Assert.Equal(AbcMd5.ToLower(), " abc \n".ToMd5());
        }

        /// <summary>
        /// Other shares Name and Items with Source but has no Extra and no [Serializable]; the copy
        /// into it is expected to carry the shared members over.
        /// </summary>
        public class Other
        {
            public string Name { get; set; }
            public List<int> Items { get; set; }
        }

        [System.Serializable]
        public class Source
        {
            public string Name { get; set; }
            public List<int> Items { get; set; }
            public int Extra { get; set; }
        }

        [Fact]
        public void JsonAndDeepCopies()
        {
            var source = new Source { Name = "clip", Items = new List<int> { 1, 2 }, Extra = 5 };
            // Extra survives a JSON round trip.
            Assert.Equal(5, source.ToJsonString().ToObject<Source>().Extra);

            var copy = source.DeepCopy();
            // NotSame proves the list was copied rather than shared.
            Assert.NotSame(source.Items, copy.Items);
            Assert.Equal(source.Items, copy.Items);

            Other other = source.DeepCopy<Other>();
            Assert.Equal("clip", other.Name);
            Assert.Equal(new[] { 1, 2 }, other.Items);

            var binary = source.DeepCopyByBinary();
            var clone = CloneUtl.DeepClone(source);
            Assert.NotSame(source.Items, binary.Items);
            Assert.NotSame(source.Items, clone.Items);
            Assert.Equal(source.Items, clone.Items);
            Assert.Equal("clip", binary.Name);
        }

        [Fact]
        public void CopyFilesCopiesTreeAndReplacesExisting()
        {
            using (var dir = new TempDir())
            {
                dir.File("src/a.txt", "new");
                dir.File("src/sub/b.txt", "inner");
                dir.File("dest/a.txt", "old");
                // The existing dest/a.txt is overwritten, and the sub folder is created in dest.
                Assert.True(dir.File("src").CopyFiles(dir.File("dest")));
                Assert.Equal("new", File.ReadAllText(dir.File("dest/a.txt")));
                Assert.Equal("inner", File.ReadAllText(dir.File("dest/sub/b.txt")));
            }
        }
    }
}
