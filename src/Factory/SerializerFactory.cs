/*
 * Maps each SerializerProviderType to one ISerializer instance. The static constructor scans this
 * assembly once for concrete ISerializer types that carry SerializerTypeAttribute. GetSerilizer
 * then creates the matching type on first request and reuses it afterwards. No locks are taken, so
 * concurrent first calls for one type can each create an instance.
 */
using MovieMaker.Common.Base;
using MovieMaker.Common.Model;
using MovieMaker.LogFactory;
using MovieMaker.LogFactory.ITF;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MovieMaker.Common.Factory
{
    /// <summary>
    /// 序列化工厂类
    /// </summary>
    public static class SerializerFactory
    {

        /// <summary>
        /// Plain Dictionary accessed without a lock.
        /// </summary>
        static Dictionary<SerializerProviderType, ISerializer> _cache = new Dictionary<SerializerProviderType, ISerializer>();

        static List<Type> _typesCache = new List<Type>();
        static SerializerFactory()
        {
            Type[] allTypes;
            try
            {
                // GetTypes throws ReflectionTypeLoadException if any type fails to load, which the
                // catch handles.
                allTypes = Assembly.GetExecutingAssembly().GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // Types whose base lives in an assembly the runtime lacks (WPF under Mono) come back null.
                allTypes = ex.Types.Where(t => t != null).ToArray();
            }
            var types = allTypes.Where
               (t => !t.IsAbstract && typeof(ISerializer).IsAssignableFrom(t) && t.GetCustomAttribute(typeof(SerializerTypeAttribute)) != null);
            if (types == null)
                return;
            _typesCache.AddRange(types);
        }

        public static ISerializer GetSerilizer(SerializerProviderType sType, ILog in_logger)
        {
            ISerializer serializer = null;
            // A null result is cached too, so after a failed lookup later calls return null
            // without retrying or logging.
            if (!_cache.TryGetValue(sType, out serializer))
            {
                serializer = CreateSerializer(sType, in_logger);
                _cache[sType] = serializer;
            }

            return serializer;
        }

        private static ISerializer CreateSerializer(SerializerProviderType sType, ILog in_logger)
        {
            if (_typesCache == null || _typesCache.Count == 0)
                return null;
            // If two types share a ProviderType, the first in the scan order wins.
            var type = _typesCache.FirstOrDefault(a => (a.GetCustomAttribute(typeof(SerializerTypeAttribute)) as SerializerTypeAttribute).ProviderType == sType);
            if (type == null)
            {
                in_logger.Log(LogType.Error,"The type is：" + sType.ToString() + " serializer is not find", null);
                return null;
            }
            // The type needs a public constructor taking one logger argument, or Activator throws
            // MissingMethodException. The first caller's logger stays with the cached instance.
            var obj= Activator.CreateInstance(type, new object[] { in_logger }) as ISerializer;
            if(obj==null)
            {
                in_logger.Log(LogType.Error, "The type is：" + sType.ToString() + " serializer is not find", null);
            }
            return obj;
        }
    }
}
