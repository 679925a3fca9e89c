/*
 * A serializable pair of strings, a key and a value, set through the constructor.
 */
using System;

namespace GALMEZA.Patterns
{
    [Serializable]
    public class Pair
    {
        public string key;
        public string value;

        public Pair(string key, string value)
        {
            this.key = key;
            this.value = value;
        }
    }
}
