/*
 * A named group of entries. Its list starts empty so that Load can append to it at once.
 */
using System.Collections.Generic;

namespace MovieMaker.Common.Config
{
    public class INISection
    {
        public string Name { get; set; }

        public List<INIKeyValue> KeyValueCollection { get; set; }

        public INISection()
        {
            KeyValueCollection = new List<INIKeyValue>();
        }
    }

}
