/*
 * Parses INI text into an ordered list of sections, each holding trimmed key/value pairs, and
 * looks values up by section and key. Load(string) opens the file and hands the stream to
 * Load(Stream). Key lines that appear before any header go into a section named with the empty
 * default name. Each Load adds to the existing list, and Reader returns the first match.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MovieMaker.Common.Config
{
    /// <summary>
    /// ini配置文件帮助类
    /// </summary>
    public class INIConfigSource
    {
        private List<INISection> sectionList;

        /// <summary>
        /// This is the name given to the section that holds key lines found before the first
        /// header.
        /// </summary>
        private string defaultSection = "";

        public INIConfigSource()
        {
            this.sectionList = new List<INISection>();
        }

        public void Load(string iniFile)
        {
            // A missing file returns silently, leaving any sections loaded earlier in place.
            if (!File.Exists(iniFile))
                return;

            using (FileStream fs = File.OpenRead(iniFile))
            {
                this.Load(fs);
            }
        }

        public void Load(Stream stream)
        {
            // Disposing the reader also closes the stream the caller passed in.
            using (StreamReader sReader = new StreamReader(stream))
            {
                INISection section = new INISection();
                string line;

                while ((line = sReader.ReadLine()) != null)
                {
                    // Header detection does not trim, so " [a]" with a leading space is not a
                    // header. Lines that are neither headers nor contain '=' are skipped.
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        section = new INISection();//清除
                        section.Name = line.TrimStart('[').TrimEnd(']');

                        sectionList.Add(section);
                    }
                    else if (line.Contains("="))
                    {
                        // This is only true for the initial section before any header. It is added
                        // at most once, on its first key line.
                        if (!sectionList.Contains(section))
                        {
                            section.Name = defaultSection;
                            sectionList.Add(section);
                        }

                        // The text after the first '=' becomes the value, so in "a=b=c" the value is "b=c".
                        string[] nameValue = line.Split(new[] { '=' }, 2);
                        if (nameValue != null && nameValue.Length > 1)
                        {
                            INIKeyValue kv = new INIKeyValue();
                            kv.Key = nameValue[0].Trim();
                            kv.Value = nameValue[1].Trim();
                            section.KeyValueCollection.Add(kv);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Throws when nothing has been loaded. For "[a]" followed by "x=1", Reader("a","x") gives
        /// "1", Reader("a","y") gives null, and Reader("b","x") gives "".
        /// </summary>
        public string Reader(string sectionName, string key)
        {
            if (sectionList == null || sectionList.Count == 0)
                throw new ArgumentNullException("load ini file fail.");
            string strValue = string.Empty;
            INISection section = sectionList.FirstOrDefault(t => t.Name == sectionName);
            if (section != null)
            {
                strValue = section.KeyValueCollection.FirstOrDefault(t => t.Key == key)?.Value;
            }
            return strValue;
        }
    }
}
