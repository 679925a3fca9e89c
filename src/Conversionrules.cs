using System;
using System.Text;

/// <summary>
///     Type converter.
/// </summary>
public static class ConversionRules
{
    /// <summary>
    ///     Converts a long to a byte array.
    /// </summary>
    /// <param name="l">The long.</param>
    /// <returns>Returns the converted byte array.</returns>
    public static byte[] LongToBytes(long l)
    {
        var ba = new byte[8];
        for (int i = 7; i >= 0; i--)
        {
            ba[i] = (byte)(l & 0xFF);
            l = l >> 8;
        }

        return ba;
    }

    /// <summary>
    ///     Converts a byte array to a long.
    /// </summary>
    /// <param name="b">The bytes.</param>
    /// <returns>Returns the converted long.</returns>
    public static long BytesToLong(byte[] b)
    {
        long l = 0;
        for (var i = 0; i < 8; i++)
        {
            l = l << 8;
            l = l | (b[i] & 0xFF);
        }

        return l;
    }

    /// <summary>
    ///     Converts an int to a byte array.
    /// </summary>
    /// <param name="l">The int.</param>
    /// <returns>Returns the converted byte array.</returns>
    public static byte[] IntToBytes(int l)
    {
        var ba = new byte[4];
        for (int i = 3; i >= 0; i--)
        {
            ba[i] = (byte)(l & 0xFF);
            l = l >> 8;
        }

        return ba;
    }

    /// <summary>
    ///     Converts a byte array to an int.
    /// </summary>
    /// <param name="b">The bytes.</param>
    /// <returns>Returns the converted int.</returns>
    public static int BytesToInt(byte[] b)
    {
        int l = 0;
        for (var i = 0; i < 4; i++)
        {
            l = l << 8;
            l = l | (b[i] & 0xFF);
        }

        return l;
    }

    /// <summary>
    ///     Converts a short to a byte array.
    /// </summary>
    /// <param name="l">The short.</param>
    /// <returns>Returns the converted byte array.</returns>
    public static byte[] ShortToBytes(short l)
    {
        var ba = new byte[2];
        for (int i = 1; i >= 0; i--)
        {
            ba[i] = (byte)(l & 0xFF);
            l = (short)(l >> 8);
        }

        return ba;
    }

    /// <summary>
    ///     Converts a byte array to a short.
    /// </summary>
    /// <param name="b">The bytes.</param>
    /// <returns>Returns the converted short.</returns>
    public static short BytesToShort(byte[] b)
    {
        short l = 0;
        for (var i = 0; i < 2; i++)
        {
            l = (short)(l << 8);
            l = (short)(l | (b[i] & 0xFF));
        }

        return l;
    }

    /// <summary>
    ///     Move to specifed offset of a byte array and then convert the next 4 bytes as an int.
    /// </summary>
    /// <param name="arrBytes">Bytes array.</param>
    /// <param name="offset">Offset of the array.</param>
    /// <returns>Returns the converted int.</returns>
    public static int GetIntFromBytes(byte[] arrBytes, int offset)
    {
        var byteArr = new byte[4];
        for (var i = 0; i < byteArr.Length; i++)
        {
            byteArr[i] = arrBytes[i + offset];
        }

        return BytesToInt(byteArr);
    }

    /// <summary>
    ///     Move to specifed offset of a byte array and then convert the next 2 bytes as short.
    /// </summary>
    /// <param name="arrBytes">Bytes array.</param>
    /// <param name="offset">Offset of the array.</param>
    /// <returns>Returns the converted short.</returns>
    public static short GetShortFromBytes(byte[] arrBytes, int offset)
    {
        var byteArr = new byte[2];
        for (var i = 0; i < byteArr.Length; i++)
        {
            byteArr[i] = arrBytes[i + offset];
        }

        return BytesToShort(byteArr);
    }

    /// <summary>
    ///     Move to specifed offset of a byte array and then convert the next 8 bytes as long.
    /// </summary>
    /// <param name="arrBytes">Bytes array.</param>
    /// <param name="offset">Offset of the array.</param>
    /// <returns>Returns the converted long.</returns>
    public static long GetLongFromBytes(byte[] arrBytes, int offset)
    {
        var byteArr = new byte[8];
        for (var i = 0; i < byteArr.Length; i++)
        {
            byteArr[i] = arrBytes[i + offset];
        }

        return BytesToLong(byteArr);
    }

    /// <summary>
    ///     Gets a shortened string with a variable length from bytes array.
    /// </summary>
    /// <param name="arrBytes">Bytes array.</param>
    /// <param name="offset">Offset of the specified bytes array.</param>
    /// <returns>Returns the converted string (shortened because it has a fix length).</returns>
    public static string GetShortStringFromBytes(byte[] arrBytes, ref int offset)
    {
        byte len = arrBytes[offset];
        offset++;
        var byteArr = new byte[len];
        for (var i = 0; i < len; i++)
        {
            byteArr[i] = arrBytes[i + offset];
        }

        offset += len;
        return Encoding.UTF8.GetString(byteArr);
    }
}
