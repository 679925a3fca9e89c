using System;

namespace GameItems
{
    public static class EnumHelper
    {
        /// <summary>
        /// The member of T named by the string (case ignored), as the balance files write them.
        /// </summary>
        public static T StringToEnum<T>(this string value) where T : struct
        {
            return (T)Enum.Parse(typeof(T), value, true);
        }
    }
}
