using System;

namespace MovieMaker.Common.Model
{
    [AttributeUsage(AttributeTargets.Class)]
    public class SerializerTypeAttribute : Attribute
    {
        /// <summary>
        /// Names which serializer implementation the marked class provides.
        /// </summary>
        public SerializerProviderType ProviderType { get; set; }
    }
}
