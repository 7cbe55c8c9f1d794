/*
 * Checks INI parsing and that the config singleton hands out one instance under parallel access.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MovieMaker.Common.Config;
using MovieMaker.Common.Utls;
using Xunit;

namespace MovieMaker.Common.Tests
{
    public class ConfigTests
    {
        [Fact]
        public void IniFileReadsSectionsAndKeys()
        {
            using (var dir = new TempDir())
            {
                var ini = new INIConfigSource();
                ini.Load(dir.File("missing.ini"));
                Assert.Throws<ArgumentNullException>(() => ini.Reader("main", "key"));

                // Keys before any section are read with section "", spaces around '=' are trimmed
                // ("top = 1" gives "1"), and only the first '=' splits, so "key=b=c" gives "b=c".
                ini.Load(dir.File("a.ini", "top = 1\n[main]\nkey=b=c\n; comment\n[other]\nname=x\n"));
                Assert.Equal("1", ini.Reader("", "top"));
                Assert.Equal("b=c", ini.Reader("main", "key"));
                Assert.Equal("x", ini.Reader("other", "name"));
                // A missing key in a known section gives null, while an unknown section gives an
                // empty string.
                Assert.Null(ini.Reader("main", "name"));
                Assert.Equal("", ini.Reader("nothing", "key"));
            }
        }

        [Fact]
        public void SingletonIsOneInstanceAcrossThreads()
        {
            var instances = Enumerable.Range(0, 8).AsParallel().Select(i => ConfigUtl.Instance).ToArray();
            Assert.All(instances, i => Assert.Same(ConfigUtl.Instance, i));
        }
    }
}
