using MovieMaker.Common.Base;
using MovieMaker.LogFactory;

namespace MovieMaker.Common.Model
{
    /// <summary>
    /// 序列化提供器类型
    /// </summary>
    public enum SerializerProviderType
    { 
        /// <summary>
        /// xml序列化
        /// </summary>
        XmlSerializer,
        /// <summary>
        /// 二级制序列化
        /// </summary>
        BinaryFormatter,
        /// <summary>
        /// No attributed serializer in this assembly may implement these; if none does, the factory
        /// returns null for them.
        /// </summary>
        DataContractSerializer,
        DataContractJsonSerializer,
        ProtobufNet
    }    
}
