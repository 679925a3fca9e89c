using System;
using System.Reflection;
using System.Runtime.InteropServices;

/// <summary>
/// Byte forms of the structs sent to the servers.
/// </summary>
public static class NetworkConversions
{
    /// <summary>
    /// The struct's bytes in its sequential layout, each field in network byte order (big-endian),
    /// as the strings beside it are written in BigEndianUnicode.
    /// </summary>
    public static byte[] StructToBytes<T>(T value) where T : struct
    {
        int size = Marshal.SizeOf(typeof(T));
        byte[] bytes = new byte[size];
        IntPtr ptr = Marshal.AllocHGlobal(size);
        try
        {
            Marshal.StructureToPtr(value, ptr, false);
            Marshal.Copy(ptr, bytes, 0, size);
        }
        finally
        {
            Marshal.FreeHGlobal(ptr);
        }

        if (BitConverter.IsLittleEndian)
        {
            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                Array.Reverse(bytes, (int)Marshal.OffsetOf(typeof(T), field.Name), Marshal.SizeOf(field.FieldType));
            }
        }
        return bytes;
    }
}
