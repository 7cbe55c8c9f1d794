/*
 * Gives each type T one lazily created instance through Instance. Passing true to Activator lets T
 * keep a non-public constructor.
 */
using System;

namespace MovieMaker.Common.Base
{
    /// <summary>
    ///  扩展泛型类 单例模式
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class SingletonBase<T> where T : class
    {
        static readonly Lazy<T> lazy = new Lazy<T>(() => (T)Activator.CreateInstance(typeof(T), true));            

        public static T Instance
        {
            get
            {
                return lazy.Value;
            }
        }
    }
}
