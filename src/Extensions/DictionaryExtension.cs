/*
 * An internal class with only an empty constructor and no other members.
 */
namespace MovieMaker.Common.Extensions
{
    class DictionaryExtension
    {
        public DictionaryExtension()
        {
        }
    }
}
