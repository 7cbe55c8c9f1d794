namespace MovieMaker.Common.Base
{
    /// <summary>
    /// 序列化提供器接口
    /// </summary>
    public interface ISerializer
    {
        /// <summary>
        /// 序列化
        /// </summary>
        bool Serialize(object obj, string filePath);
        /// <summary>
        /// 反序列化
        /// </summary>
        T DeSerialize<T>(string filePath) where T : class;
    }
}
