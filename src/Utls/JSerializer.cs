/*
 * Reads and writes objects as JSON files with Newtonsoft.Json behind ISerializer, and reports
 * failures through the injected logger instead of throwing. DeSerialize returns null both for a
 * missing file and for any read or parse error, so the result alone cannot tell these apart.
 * Serialize returns false for a null object or on failure; on failure it also deletes the partly
 * written file so no truncated JSON is left.
 */
using MovieMaker.Common.Base;
using Newtonsoft.Json;
using MovieMaker.Common.Model;
using MovieMaker.LogFactory.ITF;
using System;
using System.IO;

namespace MovieMaker.Common.Utls
{
    [SerializerType(
        ProviderType = SerializerProviderType.DataContractJsonSerializer
        )]
    public class JSerializer : ISerializer
    {
        ILog m_logger = null;

        /// <summary>
        /// Every failure path writes to this logger, so it must not be null.
        /// </summary>
        public JSerializer(ILog in_logger)
        {
            m_logger = in_logger;
        }

        public T DeSerialize<T>(string filePath) where T : class
        {
            try
            {
                if (!File.Exists(filePath))
                {
                    return null;
                }
                using (StreamReader file = File.OpenText(filePath))
                {
                    JsonSerializer serializer = JsonSerializer.Create();
                    // A file whose JSON content is null also yields null.
                    return serializer.Deserialize(file, typeof(T)) as T;
                }
            }
            catch (Exception ex)
            {
                m_logger.Log(LogFactory.LogType.Error, ex.Message, ex);
                return null;
            }
        }

        public bool Serialize(object obj, string filePath)
        {
            if (obj == null)
            {
                m_logger.Log(LogFactory.LogType.Warn, "Serialize obj is null", null);
                return false;
            }
            try
            {
                using (StreamWriter file = File.CreateText(filePath))
                {
                    JsonSerializer serializer = JsonSerializer.Create();
                    serializer.Serialize(file, obj);
                    return true;
                }
            }
            catch (Exception ex)
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
                m_logger.Log(LogFactory.LogType.Error, ex.Message, ex);
                return false;
            }
        }
    }
}
