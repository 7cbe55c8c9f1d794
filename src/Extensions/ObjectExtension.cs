/*
 * Extension methods that turn any object into JSON with Newtonsoft.Json and copy objects deeply.
 * The JSON copies round-trip through ToJsonString and the ToObject extension. DeepCopyByBinary
 * instead round-trips through BinaryFormatter in memory.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Material.Common;
using Newtonsoft.Json;

namespace MovieMaker.Common.Extensions
{

    public static class ObjectExtension
    {
        /// <summary>
        /// 对象转Json字符串
        /// </summary>
        public static string ToJsonString(this object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// 深拷贝对象
        /// </summary>
        /// <typeparam name="T">对象类型</typeparam>
        /// <param name="obj">对象</param>
        /// <returns>T</returns>
        public static T DeepCopy<T>(this T obj)
        {
            // The copy holds only what Newtonsoft serializes, which by default is public members.
            return ToJsonString(obj).ToObject<T>();
        }

        /// <summary>
        /// 深拷贝对象
        /// </summary>
        /// <typeparam name="T">对象类型</typeparam>
        /// <param name="obj">对象</param>
        /// <returns>T</returns>
        public static T DeepCopy<T>(this object obj)
        {
            // Because the source is typed as object, this overload can build a T from any object
            // whose JSON shape fits T.
            return ToJsonString(obj).ToObject<T>();
        }

        /// <summary>
        /// 二级制深拷贝
        /// </summary>
        public static T DeepCopyByBinary<T>(this T obj)
        {
            object retval;
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryFormatter bf = new BinaryFormatter();
                // Every type in the graph must be marked [Serializable], otherwise this throws
                // SerializationException.
                bf.Serialize(ms, obj);
                // Rewinding to the start lets Deserialize read the bytes just written.
                ms.Seek(0, SeekOrigin.Begin);
                retval = bf.Deserialize(ms);
                ms.Close();
            }
            return (T)retval;
        }
    }
}
