/*
 * A singleton built on SingletonBase that exposes a read-only Port1 setting, initialized empty.
 */
using MovieMaker.Common.Base;

namespace MovieMaker.Common.Utls
{
    /// <summary>
    /// config配置util
    /// </summary>
    public sealed class ConfigUtl : SingletonBase<ConfigUtl>
    {
        public string Port1 { get; } = "";

        private ConfigUtl()
        {
        }
    }
}
