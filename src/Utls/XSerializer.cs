/*
 * Reads and writes objects as UTF-8 XML files through XmlSerializer, and is tagged so it is the
 * implementation chosen for SerializerProviderType.XmlSerializer. Serialize creates or truncates
 * the file and writes indented XML with no declaration and no namespace prefixes, returning true
 * or false. DeSerialize reads the whole file as text, turns it back into bytes and deserializes it
 * as T. Failures are logged through the injected ILog and returned as false or null; an exception
 * while opening the output file propagates out of Serialize.
 */
using MovieMaker.Common.Base;
using MovieMaker.Common.Model;
using MovieMaker.LogFactory;
using MovieMaker.LogFactory.ITF;
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace MovieMaker.Common.Utls
{
    [SerializerType(ProviderType = SerializerProviderType.XmlSerializer)]
    public class XSerializer : ISerializer
    {
        /// <summary>
        /// Used only in the catch blocks, where every failure is written with its message and
        /// exception.
        /// </summary>
        private readonly ILog m_logger;

        public XSerializer(ILog in_logger)
        {
            m_logger = in_logger;
        }

        /// <summary>
        /// 将XML文件反序列化
        /// </summary>
        /// <typeparam name="T">目标类型</typeparam>
        /// <param name="filePath">xml文件路径</param>
        /// <returns></returns>
        public T DeSerialize<T>(string filePath) where T : class
        {
            try
            {
                return XmlDeserializeFromFile<T>(filePath, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                m_logger.Log(LogType.Error, ex.Message, ex);
                // T is constrained to class, so a failed read returns null.
                return default(T);
            }
        }

        public bool Serialize(object obj, string filePath)
        {
            return XmlSerializeToFile(obj, filePath, Encoding.UTF8);
        }

        #region Internal Func

        private void XmlSerializeInternal(Stream stream, object o, Encoding encoding)
        {
            if (o == null)
            {
                throw new ArgumentNullException("o");
            }

            if (encoding == null)
            {
                throw new ArgumentNullException("encoding");
            }

            // Built from the runtime type, so an object declared as a base type is written with
            // its derived members.
            XmlSerializer serializer = new XmlSerializer(o.GetType());
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.NewLineChars = "\r\n";
            settings.Encoding = encoding;
            settings.IndentChars = "    ";
            settings.OmitXmlDeclaration = true;
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            // An empty prefix mapped to an empty namespace stops the default xsi and xsd
            // declarations from being written on the root element.
            ns.Add("", "");
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                serializer.Serialize(writer, o, ns);
                writer.Close();
            }
        }

        private bool XmlSerializeToFile(object o, string path, Encoding encoding)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            // FileMode.Create truncates an existing file before serialization starts, so a failed
            // write leaves that file empty or partial.
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                try
                {
                    XmlSerializeInternal(fs, o, encoding);
                    return true;
                }
                catch (Exception ex)
                {
                    m_logger.Log(LogType.Error, ex.Message, ex);
                    fs.Close();
                    return false;
                }
            }
        }

        private T XmlDeserializeFromFile<T>(string path, Encoding encoding)
        {
            if (string.IsNullOrEmpty(path))
            {
                // A null or empty path throws here, and DeSerialize catches, logs and returns
                // null.
                throw new ArgumentNullException("path");
            }

            if (encoding == null)
            {
                throw new ArgumentNullException("encoding");
            }

            string xml = File.ReadAllText(path, encoding);
            // The text is re-encoded with the same encoding that the StreamReader in
            // XmlDeserialize decodes with, so characters round-trip.
            return XmlDeserialize<T>(xml, encoding);
        }

        private T XmlDeserialize<T>(string s, Encoding encoding)
        {
            if (string.IsNullOrEmpty(s))
            {
                // An empty file arrives here as an empty string and throws, and DeSerialize logs
                // it and returns null.
                throw new ArgumentNullException("s");
            }

            if (encoding == null)
            {
                throw new ArgumentNullException("encoding");
            }

            try
            {
                XmlSerializer mySerializer = new XmlSerializer(typeof(T));
                using (MemoryStream ms = new MemoryStream(encoding.GetBytes(s)))
                {
                    using (StreamReader sr = new StreamReader(ms, encoding))
                    {
                        return (T)mySerializer.Deserialize(sr);
                    }
                }
            }
            catch (Exception ex)
            {
                m_logger.Log(LogType.Error, ex.Message, ex);
                return default(T);
            }
        }

        #endregion Internal Func
    }
}
