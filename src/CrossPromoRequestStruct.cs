/*
 * Serializes a statistics request into a length-prefixed message: a ShortStruct holding the total
 * size, one byte each of version, command and application ID, then a ShortStruct holding the name
 * length and the banner ID as big-endian UTF-16.
 */
using System.Runtime.InteropServices;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using System.Text;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
struct CrossPromoRequestStruct
{
    public int VersionNum;
    public byte CmdType;
    public int ApplicationID;
    public string BannerID;

    public byte[] CreateData()
    {
        return CreateMemoryStream().GetBuffer();        // don't call .ToArray() because it will return copy of the buffer
    }

    public MemoryStream CreateMemoryStream()
    {
        byte[] nameArray = Encoding.BigEndianUnicode.GetBytes(BannerID);
        // The total counts both prefixes; for BannerID "ab" the name takes 4 bytes, so allSize is
        // 7 plus twice the marshalled ShortStruct size.
        int allSize = Marshal.SizeOf(typeof(ShortStruct)) + Marshal.SizeOf(typeof(byte)) * 3 + nameArray.Length + Marshal.SizeOf(typeof(ShortStruct));  
        

        // Capacity equals exactly the bytes written below, so the returned buffer holds the
        // message with no spare bytes.
        MemoryStream stream = new MemoryStream(allSize);
      
        stream.Write(NetworkConversions.StructToBytes<ShortStruct>(new ShortStruct { Value = (short)(allSize) }), 0, Marshal.SizeOf(typeof(ShortStruct)));
        // VersionNum and ApplicationID are cut to their low byte, so 300 is sent as 44.
        stream.WriteByte((byte)VersionNum);
        stream.WriteByte(CmdType); stream.WriteByte((byte)ApplicationID);
        stream.Write(NetworkConversions.StructToBytes<ShortStruct>(new ShortStruct { Value = (short)(nameArray.Length) }), 0, Marshal.SizeOf(typeof(ShortStruct)));
        stream.Write(nameArray, 0, nameArray.Length);
              
        return stream;
    }
}
