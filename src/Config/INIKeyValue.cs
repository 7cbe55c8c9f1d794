/*
 * Holds one entry's key and value as Load stores them, both trimmed.
 */
namespace MovieMaker.Common.Config
{
    public class INIKeyValue
    {
        public string Key
        {
            get;
            set;
        }

        public string Value { get; set; }
    }
}
