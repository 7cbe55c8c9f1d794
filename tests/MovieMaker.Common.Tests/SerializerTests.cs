/*
 * Checks that SerializerFactory hands back one cached serializer per provider type, that the XML,
 * binary and JSON providers round-trip a Sample through a file, and that an unavailable provider
 * gives null with one logged error.
 */
using System;
using System.Linq;
using MovieMaker.Common.Factory;
using MovieMaker.Common.Model;
using MovieMaker.LogFactory;
using Xunit;

namespace MovieMaker.Common.Tests
{
    /// <summary>
    /// [Serializable] lets the BinaryFormatter provider handle Sample; the XML reply in
    /// HttpWebServiceTests uses this class too.
    /// </summary>
    [Serializable]
    public class Sample
    {
        public string Name { get; set; }
        public int Count { get; set; }
    }

    public class SerializerTests
    {
        [Theory]
        [InlineData(SerializerProviderType.XmlSerializer)]
        [InlineData(SerializerProviderType.BinaryFormatter)]
        [InlineData(SerializerProviderType.DataContractJsonSerializer)]
        public void FactorySerializerRoundTripsAndIsReused(SerializerProviderType type)
        {
            var log = new RecordingLog();
            var serializer = SerializerFactory.GetSerilizer(type, log);
            Assert.Same(serializer, SerializerFactory.GetSerilizer(type, log));
            using (var dir = new TempDir())
            {
                Assert.True(serializer.Serialize(new Sample { Name = "clip", Count = 3 }, dir.File("sample")));
                var back = serializer.DeSerialize<Sample>(dir.File("sample"));
                Assert.Equal("clip", back.Name);
                Assert.Equal(3, back.Count);
                // A missing file gives null, and a null object makes Serialize return false.
                Assert.Null(serializer.DeSerialize<Sample>(dir.File("missing")));
                Assert.False(serializer.Serialize(null, dir.File("null")));
            }
        }

        [Fact]
        public void MissingProviderGivesNullAndLogsError()
        {
            var log = new RecordingLog();
            // The ProtobufNet provider is expected to be unavailable here.
            Assert.Null(SerializerFactory.GetSerilizer(SerializerProviderType.ProtobufNet, log));
            Assert.Equal(new[] { LogType.Error }, log.Types.ToArray());
        }
    }
}
