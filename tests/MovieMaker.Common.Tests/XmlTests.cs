/*
 * Checks the XML helpers against one small settings document written into a temporary directory:
 * attribute lists, single attribute lookup, name-to-text maps and node search, plus a first-match
 * extension on node lists and attribute-driven property filling. Each fact also expects null or
 * empty results for missing paths or files.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using MovieMaker.Common.Model;
using MovieMaker.Common.Utls;
using Xunit;

namespace MovieMaker.Common.Tests
{
    public class XmlTests
    {
        const string Settings = @"<root version=""2"">
  <element Name=""a"" Size=""1"" />
  <element />
  <element name=""b"" SIZE=""2"">text</element>
  <paths>
    <property name=""Cache""> cache </property>
    <property name=""Logs"">logs</property>
  </paths>
</root>";

        [Fact]
        public void ReadsEntitiesPropertiesAndMaps()
        {
            using (var dir = new TempDir())
            {
                string file = dir.File("settings.xml", Settings);
                var entities = XmlUtil.GetProprtyEntities(file);
                // Two entities means the element with no attributes adds none, and reading "name"
                // and "Size" from Name and SIZE requires case-insensitive keys.
                Assert.Equal(2, entities.Count);
                Assert.Equal("a", entities[0]["name"]);
                Assert.Equal("2", entities[1]["Size"]);

                // With the flag set, one map is expected whose key matches Cache in another case
                // and whose value is the text without its surrounding spaces.
                var effect = XmlUtil.GetProprtyEntities(file, "paths/property", true);
                Assert.Equal("cache", Assert.Single(effect)["CACHE"]);
                Assert.Null(XmlUtil.GetProprtyEntities(file, "nothing"));
                Assert.Null(XmlUtil.GetProprtyEntities(dir.File("missing.xml")));

                Assert.Equal(Tuple.Create("version", "2"), XmlUtil.GetProperty(file, "version"));
                // The root has no Size attribute, so the lookup succeeds only when the path points
                // at the first element.
                Assert.Equal("1", XmlUtil.GetProperty(file, "Size", "element").Item2);
                Assert.Null(XmlUtil.GetProperty(file, "Size"));
                Assert.Null(XmlUtil.GetProperty(file, "Size", "nothing"));

                // The default map is keyed by property name regardless of case, one entry for each
                // of the two properties.
                var map = XmlUtil.GetNodeToDic(file);
                Assert.Equal("logs", map["logs"]);
                Assert.Equal(2, map.Count);
                Assert.Empty(XmlUtil.GetNodeToDic(file, "//nothing"));

                // Search is by local name and returns the first match in document order.
                Assert.Equal("paths", XmlUtil.GetNodeByName(file, "paths").Name.LocalName);
                Assert.Equal("Cache", XmlUtil.GetNodeByName(file, "property").Attribute("name").Value);
                Assert.Null(XmlUtil.GetNodeByName(dir.File("missing.xml"), "paths"));
            }
        }

        [Fact]
        public void SelectSingleNodeFindsFirstMatch()
        {
            var doc = new XmlDocument();
            doc.LoadXml(Settings);
            var nodes = doc.SelectNodes("//property");
            // The first element whose predicate holds is returned, and null when none does.
            Assert.Equal("logs", nodes.SelectSingleNode(e => e.GetAttribute("name") == "Logs").InnerText);
            Assert.Null(nodes.SelectSingleNode(e => false));
        }

        public enum Kind { First, Second }

        /// <summary>
        /// Plain has no field attribute, so the "Plain" entry in the input must leave it unchanged.
        /// </summary>
        public class Holder
        {
            [XmlField("name")] public string Name { get; set; }
            [XmlField("when")] public DateTime When { get; set; }
            [XmlField("stamp")] public DateTime Stamp { get; set; }
            [XmlField("kind")] public Kind Kind { get; set; }
            [XmlField("size")] public int Size { get; set; }
            public string Plain { get; set; } = "kept";
        }

        [Fact]
        public void SetXmlAttributesFillsMarkedProperties()
        {
            var holder = new Holder();
            XmlFieldReflectionUtl.SetXmlAttributes(holder, new Dictionary<string, string>
            {
                { "name", "clip" }, { "when", "2020-01-02" }, { "stamp", "0" }, { "kind", "Second" }, { "size", "7" }, { "Plain", "changed" }
            });
            Assert.Equal("clip", holder.Name);
            Assert.Equal(new DateTime(2020, 1, 2), holder.When);
            // A numeric value for a DateTime property is read as a file time, while "when" is
            // parsed as a date string.
            Assert.Equal(DateTime.FromFileTime(0), holder.Stamp);
            Assert.Equal(Kind.Second, holder.Kind);
            Assert.Equal(7, holder.Size);
            Assert.Equal("kept", holder.Plain);
        }
    }
}
