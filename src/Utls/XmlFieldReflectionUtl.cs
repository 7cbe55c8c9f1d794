/*
 * Copies string values from an attribute dictionary onto the public instance properties of an
 * object that carry an XmlFieldAttribute, using the attribute's Alias as the dictionary key. Each
 * value is converted by property type: strings are assigned as is, DateTime takes parseable date
 * text or a Windows file-time number, enums go through Enum.Parse, and other types use their
 * public static Parse(string) method when one exists. Properties with no matching key, or whose
 * type has no such Parse method, keep their current values.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using MovieMaker.Common.Model;

namespace MovieMaker.Common.Utls
{
    public static class XmlFieldReflectionUtl
    {
        /// <summary>
        /// 根据xml属性与附带的XmlField Attibute，为目标对象赋值
        /// </summary>
        /// <param name="fieldsHolder">要为其属性赋值的目标对象</param>
        /// <param name="attributes">xml属性</param>
        public static void SetXmlAttributes(object fieldsHolder,
            Dictionary<string, string> attributes)
        {
            // Only public instance properties are visited; a null fieldsHolder throws here.
            PropertyInfo[] properties = fieldsHolder.GetType()
                .GetProperties(BindingFlags.Instance | BindingFlags.Public);

            string tempStrValue = string.Empty;
            foreach (var propertyInfo in properties)
            {
                object[] customAttributes =
                    propertyInfo.GetCustomAttributes(typeof(XmlFieldAttribute), false);
                //one property have only one XmlFieldAttribute
                if (customAttributes.Length == 1)
                {
                    XmlFieldAttribute fieldAttribute =
                        (XmlFieldAttribute)customAttributes[0];
                    // The lookup follows the comparer the dictionary was built with; the
                    // dictionaries built in XmlUtil ignore case.
                    if (attributes.TryGetValue(fieldAttribute.Alias, out tempStrValue))
                    {
                        if (propertyInfo.PropertyType == typeof(string))
                        {
                            //是字符串
                            propertyInfo.SetValue(fieldsHolder, tempStrValue, null);
                        }
                        else if (propertyInfo.PropertyType == typeof(DateTime))
                        {
                            //日期类型
                            DateTime dateTime = DateTime.MaxValue;
                            long fileTime = long.MaxValue;
                            // DateTime.TryParse uses the current culture, so the same text can
                            // parse differently on another locale.
                            if (DateTime.TryParse(tempStrValue, out dateTime))
                            {
                                propertyInfo.SetValue(fieldsHolder, dateTime, null);
                            }
                            else if (long.TryParse(tempStrValue, out fileTime))
                            {
                                try
                                {
                                    // An out-of-range file time throws, and the empty catch leaves
                                    // the property unchanged.
                                    dateTime = DateTime.FromFileTime(fileTime);
                                    propertyInfo.SetValue(fieldsHolder, dateTime, null);
                                }
                                catch { }
                            }
                        }
                        else if (propertyInfo.PropertyType.IsEnum)
                        {
                            //枚举类型
                            var parsed = Enum.Parse(propertyInfo.PropertyType,
                                tempStrValue);
                            if (parsed != null)
                            {
                                propertyInfo.SetValue(fieldsHolder, parsed, null);
                            }
                        }
                        else
                        {
                            //常规值
                            var parseMethod = propertyInfo.PropertyType.GetMethod("Parse",
                                new Type[] { typeof(string) });
                            // Example: an int property with "42" finds Int32.Parse and receives
                            // 42. Nullable types expose no Parse(string), so they are skipped
                            // here.
                            if (parseMethod != null)
                            {
                                // Null target because Parse is static; an exception inside Parse
                                // surfaces wrapped in TargetInvocationException.
                                var parsed = parseMethod.Invoke(null, new object[] { tempStrValue });
                                if (parsed != null)
                                {
                                    propertyInfo.SetValue(fieldsHolder, parsed, null);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
