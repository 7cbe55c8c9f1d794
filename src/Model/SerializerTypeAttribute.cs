using System;

namespace MovieMaker.Common.Model
{
    /// <summary>
    /// 序列化标注属性
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SerializerTypeAttribute : Attribute
    {
        /// <summary>
        /// Names which serializer implementation the marked class provides.
        /// Value that SerializerFactory matches to pick the serializer class.
        /// </summary>
        public SerializerProviderType ProviderType { get; set; }
    }
}
