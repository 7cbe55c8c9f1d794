/*
 * Deep-copies an object graph by serializing it with BinaryFormatter into memory and reading it
 * back, so every type in the graph must be serializable.
 */
using MovieMaker.Common.Base;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace MovieMaker.Common.Utls
{
    /// <summary>
    /// 拷贝帮助类
    /// </summary>
    public static class CloneUtl
    {
        /// <summary>
        /// 深度克隆
        /// </summary>
        public static T DeepClone<T>(T obj) where T : class
        {
            T result = null;
            using (Stream objectStream = new MemoryStream())
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(objectStream, obj);
                // Serialize leaves the position at the end, so the stream is rewound before
                // Deserialize reads it.
                objectStream.Seek(0, SeekOrigin.Begin);
                result = (formatter.Deserialize(objectStream) as T);
                objectStream.Close();
            }
            return result;
        }
    }
}
