/*
 * Marks a property with the alias used as its key when values are read from an XML attribute
 * dictionary, plus an optional description; XmlFieldReflectionUtl only applies a property's alias
 * when exactly one such attribute is present.
 */
using System;

namespace MovieMaker.Common.Model
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public class XmlFieldAttribute : Attribute
    {
        private readonly string _alias;
        private readonly string _description;

        public XmlFieldAttribute(string alias, string description)
        {
            _alias = alias;
            _description = description;
        }

        /// <summary>
        /// Chains to the two-argument constructor, so Description is String.Empty rather than null.
        /// </summary>
        public XmlFieldAttribute(string alias)
            : this(alias, String.Empty)
        {
        }

        public string Alias
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _alias; }
        }

        public string Description
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _description; }
        }
    }
}
