/*
 * Saves objects to files and loads them back with BinaryFormatter behind the ISerializer
 * interface. Failures are logged through the injected ILog and reported as null or false instead
 * of being thrown.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using MovieMaker.Common.Base;
using MovieMaker.Common.Model;
using MovieMaker.LogFactory;
using MovieMaker.LogFactory.ITF;

namespace MovieMaker.Common.Utls
{
    /// <summary>
    /// 二进制序列化
    /// </summary>
    [SerializerType(ProviderType = SerializerProviderType.BinaryFormatter)]
    public class BinarySerializer : ISerializer
    {
        private ILog m_logger;

        public BinarySerializer(ILog in_logger)
        {
            m_logger = in_logger;
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        /// <param name="filePath">文件路径</param>
        public T DeSerialize<T>(string filePath) where T : class
        {
            // Returns null in three cases: the file is missing, reading or deserializing throws
            // (logged), or the stored object is not a T, since the as cast then yields null.
            T result;
            try
            {
                if (!File.Exists(filePath))
                {
                    return null;
                }
                using (FileStream stream = File.OpenRead(filePath))
                {
                    BinaryFormatter form = new BinaryFormatter();
                    result = form.Deserialize(stream) as T;
                }
            }
            catch (Exception ex)
            {
                m_logger.Log(LogType.Error, ex.Message, ex);
                result = null;
            }
            return result;
        }

        /// <summary>
        /// 序列化
        /// </summary>
        /// <param name="obj">序列化对象</param>
        /// <param name="filePath">文件路径</param>
        public bool Serialize(object obj, string filePath)
        {
            if (obj == null)
            {
                m_logger.Log(LogType.Warn, "Serialize obj is null", null);
                return false;
            }
            try
            {
                // FileMode.Create creates or truncates the file, so an older file at the path is
                // replaced.
                using (FileStream stream = new FileStream(filePath, FileMode.Create))
                {
                    BinaryFormatter form = new BinaryFormatter();
                    form.Serialize(stream, obj);
                    stream.Flush();
                }
                return true;
            }
            catch (Exception ex)
            {
                // After a failed write the file holds an incomplete stream, so it is removed; a
                // later DeSerialize then finds no file and returns null rather than reading a
                // broken one.
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
                m_logger.Log(LogType.Error, ex.Message, ex);
                return false;
            }
        }
    }
}
