/*
 * Loads an XML file with LINQ to XML and returns parts of it: per-element attribute dictionaries,
 * one attribute as a name and value pair, the first element of a given name, or a map from name
 * attributes to element text. An extension method also searches an XmlNodeList for the first
 * element matching a predicate. The file helpers return null for a missing file and reload the
 * file on every call, so nothing is cached. Their dictionaries use CurrentCultureIgnoreCase, so
 * keys differing only in case collide and the later value wins.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace MovieMaker.Common.Utls
{
    public static class XmlUtil
    {
        /// <param name="xPath">xml样例:<elements><element /></elements></param>
        public static List<Dictionary<string, string>> GetProprtyEntities(string path, string xPath = "element", bool isEffect = false)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            // Malformed XML throws here; this method does not catch it.
            var xel = XElement.Load(path);
            // The XPath is evaluated relative to the root element, so the default "element"
            // selects the root's direct <element> children.
            var xels = xel.XPathSelectElements(xPath);
            if (xels == null || xels.Count() == 0)
            {
                return null;
            }
            List<Dictionary<string, string>> xelsDict = new List<Dictionary<string, string>>();
            // Builds a single dictionary keyed by each element's name attribute with its trimmed
            // text, e.g. <element name="Speed"> 2 </element> gives Speed mapped to "2"; an element
            // without a name attribute throws.
            if (isEffect)
            {
                var attr = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
                foreach (XElement xe in xels)
                {
                    attr[xe.Attribute("name").Value] = xe.Value.Trim();
                }
                xelsDict.Add(attr);
            }
            else
            {
                foreach (XElement xe in xels)
                {
                    // Elements without attributes are skipped, so the list can hold fewer
                    // dictionaries than matched elements.
                    if (!xe.HasAttributes) continue;
                    {
                        var attr = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
                        foreach (XAttribute xa in xe.Attributes())
                        {
                            attr[xa.Name.LocalName] = xa.Value;
                        }
                        xelsDict.Add(attr);
                    }
                }
            }
            return xelsDict;
        }

        public static Tuple<string, string> GetProperty(string path, string propertyName, string xPath = "")
        {
            if (!File.Exists(path))
            {
                return null;
            }
            var xml = XElement.Load(path);
            // With no XPath the attribute is read from the root element itself.
            if (string.IsNullOrEmpty(xPath))
            {
                var attribute = xml.Attribute(propertyName);
                if (attribute == null)
                {
                    return null;
                }
                return new Tuple<string, string>(propertyName, attribute.Value);
            }
            else
            {
                var xel = xml.XPathSelectElement(xPath);
                if (xel == null)
                {
                    return null;
                }
                var attribute = xel.Attribute(propertyName);
                if (attribute == null)
                {
                    return null;
                }
                return new Tuple<string, string>(propertyName, attribute.Value);
            }
        }

        /// <summary>
        /// 根据节点名获取元素
        /// </summary>
        public static XElement GetNodeByName(string xmlFile, string nodeName)
        {
            if (!File.Exists(xmlFile))
            {
                return null;
            }
            var xml = XElement.Load(xmlFile);
            try
            {
                // The "//" prefix finds the first matching element at any depth; a name that makes
                // invalid XPath throws and yields null, while the Load above stays outside this
                // catch.
                return xml.XPathSelectElement("//" + nodeName);
            }
            catch
            {
                return null;
            }
        }

        public static Dictionary<string, string> GetNodeToDic(string path, string xPath = "//paths//property")
        {
            if (!File.Exists(path))
            {
                return null;
            }
            var attr = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
            // Any failure, including malformed XML or a missing name attribute, is swallowed, and
            // whatever was collected so far is returned, possibly empty, rather than null.
            try
            {
                var xel = XElement.Load(path);
                var xels = xel.XPathSelectElements(xPath);
                if (xels == null || xels.Count() == 0)
                {
                    return attr;
                }
                foreach (XElement xe in xels)
                {
                    attr[xe.Attribute("name").Value] = xe.Value.Trim();
                }
            }
            catch (Exception)
            {
            }
            return attr;
        }

        public static XmlNode SelectSingleNode(this XmlNodeList xmlNodeList, Func<XmlElement, bool> action)
        {
            // Each node is cast to XmlElement, so a list holding non-element nodes throws
            // InvalidCastException; the first element the predicate accepts is returned.
            foreach (XmlElement element in xmlNodeList)
            {
                if (action.Invoke(element))
                {
                    return element;
                }
            }
            return null;
        }
    }
}
